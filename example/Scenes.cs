/*
 * Builds the two scenes in code for the frame loop. Map makes the levels map with its buttons, the
 * shop dialog and the promo banner. Game makes the four columns with their spawn points, the
 * inactive piece and grid templates, the texts, and the pause, help and game-over dialogs. Obj,
 * Label, Btn, Dialog and Controller make objects and their parts, and Set then fills the scripts'
 * fields by reflection. The builders run while the engine is loading, so no Awake or OnEnable runs
 * until every field is set.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's builders of the two scenes: they make in code the objects that the scene files hold,
/// and set the fields that the editor sets. Art is blank placeholders; one screen pixel is one
/// world unit.
/// </summary>
public static class Scenes
{
    /// <summary>The x of column slot 0 to 3, where its spawn point stands.</summary>
    public static float SlotX(int slot) { return 100 + 100 * slot; }

    /// <summary>Scene 0: the levels map with its shop.</summary>
    public static void Map()
    {
        Obj("AudioManager").AddComponent<AudioManager>();
        GameObject services = Obj("IABHandler");
        services.AddComponent<AdsScript>();
        GoogleAnalyticsV3 analytics = services.AddComponent<GoogleAnalyticsV3>();
        services.AddComponent<IABHandler>().googleAnalytics = analytics;
        MapController map = Obj("MapController").AddComponent<MapController>();
        for (int episode = 0; episode < 3; episode++)
            for (int tier = 0; tier < 5; tier++)
            {
                // Copies of the loop counters are needed because a lambda captures the variable
                // itself, and a for loop's counter is one variable shared by every pass. Without
                // them, every button would call PlayLevel(5, 3).
                int e = episode, t = tier;
                // Buttons Level0-0 to Level2-4 pass the tier first and the episode second, so
                // Level1-3 calls PlayLevel(3, 1).
                Btn("Level" + e + "-" + t, null, () => map.PlayLevel(t, e));
            }
        for (int speed = 0; speed < 3; speed++)
        {
            int s = speed;
            // Speed buttons pass tier -1, which MapController reads as speed level s of
            // Episodes[3].
            Btn("Speed" + s, null, () => map.PlayLevel(-1, s));
        }
        // One Text serves as the map's credits label and, below, as the shop's mapCreditsText.
        Text mapCredits = Label("MapCredits", null, "");
        Set(map, "creditsText", mapCredits);
        GameObject background = Obj("DialogBackground", null, false);

        IAPDialog shop = Dialog<IAPDialog>("ShopDialog", background);
        Btn("Shop", null, shop.ShowDialog);
        // The entry starts inactive under the shop, so Show and Click do not see its Buy button,
        // and its scripts get no Awake or OnEnable while it stays inactive.
        GameObject entry = Obj("Entry", shop.gameObject, false);
        IAPEntry entryScript = entry.AddComponent<IAPEntry>();
        entryScript.buyButton = Btn("Buy", entry, null);
        Set(entryScript, "priceText", Label("Price", entry, ""));
        Set(entryScript, "titleText", Label("Title", entry, ""));
        GameObject credits = Obj("Credits", shop.gameObject);
        Set(shop, "iapItemsContainer", Obj("Items", shop.gameObject));
        Set(shop, "textNoMoreAds", Label("NoMoreAds", shop.gameObject, "No more ads"));
        Set(shop, "creditsGameObject", credits);
        Set(shop, "creditsText", Label("CreditsText", credits, ""));
        Set(shop, "iapEntry", entry);
        Set(shop, "mapCreditsText", mapCredits);
        Btn("Close", shop.gameObject, shop.DismissDialog);

        GameObject bannerObject = Obj("PromoBanner", null, false);
        // Two clips: enter, with no event, and exit, which ends in DisableGameObject a quarter
        // second in, beside an ObjectDisable component.
        bannerObject.AddComponent<Animator>().runtimeAnimatorController = Controller("enter", null, "exit", "DisableGameObject");
        bannerObject.AddComponent<ObjectDisable>();
        IAPBanner banner = bannerObject.AddComponent<IAPBanner>();
        Set(banner, "priceText", Label("ProPrice", bannerObject, ""));
        Btn("BuyPro", bannerObject, () => banner.OnItemBuyClicked(0));
        Btn("ClosePromo", bannerObject, banner.DismissDialog);
        Set(shop, "promoBanner", banner);
    }

    /// <summary>Scene 1: the board, its texts and the game's dialogs.</summary>
    public static void Game()
    {
        Obj("MainCamera").AddComponent<Camera>().gameObject.tag = "MainCamera";
        GameObject background = Obj("DialogBackground", null, false);
        GameUiController ui = Obj("GameUiController").AddComponent<GameUiController>();
        GameController game = Obj("GameController").AddComponent<GameController>();

        GameObject[] cols = new GameObject[4], spawns = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Column i stands at x SlotX(i), which is 100, 200, 300 and 400 for slots 0 to 3, at y
            // 100, with its Col set to i.
            cols[i] = Obj("Column" + i, null, true, SlotX(i), 100);
            cols[i].tag = "GameCol";
            Set(cols[i].AddComponent<ColController>(), "col", i);
            BoxCollider2D box = cols[i].AddComponent<BoxCollider2D>();
            // The box is 100 wide and 1000 tall, centred 400 above the column's y of 100, so it
            // spans y 0 to 1000, up to the spawn points at y 1000.
            box.size = new Vector2(100, 1000);
            box.offset = new Vector2(0, 400);
            spawns[i] = Obj("Spawn" + i, null, true, SlotX(i), 1000);
        }
        Sprite[] sprites = new Sprite[6];
        RuntimeAnimatorController[] controllers = new RuntimeAnimatorController[6];
        for (int i = 0; i < 6; i++)
        {
            // Six blank sprites named monster0 to monster5, each with a kill clip that ends in
            // DisableGameObject; Show prints these names for the pieces.
            sprites[i] = new Sprite("monster" + i, new Vector2(100, 100));
            controllers[i] = Controller("kill", "DisableGameObject");
        }
        // The piece template stays inactive; its renderer and animator go into GameSymbol's
        // private fields.
        GameObject symbol = Obj("Symbol", null, false);
        SpriteRenderer symbolRenderer = symbol.AddComponent<SpriteRenderer>();
        symbolRenderer.sprite = sprites[0];
        Animator symbolAnim = symbol.AddComponent<Animator>();
        symbol.AddComponent<ObjectDisable>();
        GameSymbol gameSymbol = symbol.AddComponent<GameSymbol>();
        Set(gameSymbol, "renderer", symbolRenderer);
        Set(gameSymbol, "anim", symbolAnim);
        GameObject gridCell = Obj("GridCell", null, false);
        gridCell.AddComponent<SpriteRenderer>().sprite = new Sprite("gridcell", new Vector2(100, 100));
        // The tutorial hand starts inactive at x 0, y 600, with the clips left, right and down,
        // none of them with an event.
        GameObject hand = Obj("TutorialHand", null, false, 0, 600);
        hand.AddComponent<Animator>().runtimeAnimatorController = Controller("left", null, "right", null, "down", null);

        GameController.UiElements texts = new GameController.UiElements();
        texts.scoreText = Label("Score", null, "");
        texts.speedText = Label("Speed", null, "");
        Set(game, "gridCellPrefab", gridCell);
        Set(game, "gameUiController", ui);
        Set(game, "uiElements", texts);
        Set(game, "symbolsSprites", sprites);
        Set(game, "symbolsAnimatorControllers", controllers);
        Set(game, "colObjects", cols);
        Set(game, "monsterPoolerPrefab", symbol);
        Set(game, "tutorialHandObject", hand);
        Set(game, "spawnPoints", spawns);

        // Pause, help and game over share the one background; each button forwards to
        // GameUiController.
        MainDialog pause = Dialog<MainDialog>("PauseDialog", background);
        Btn("Resume", pause.gameObject, ui.ResumeGame);
        Btn("Quit", pause.gameObject, ui.QuitGame);
        MainDialog help = Dialog<MainDialog>("TutorialHelpDialog", background);
        Btn("HelpOk", help.gameObject, ui.ResumeGameFromTutorialHelp);
        Btn("Pause", null, ui.ShowPauseGame);

        GameOverDialog over = Dialog<GameOverDialog>("GameOverDialog", background);
        GameObject scoreBox = Obj("ScoreBox", over.gameObject), speedBox = Obj("SpeedBox", over.gameObject);
        GameObject share = Obj("ShareRow", over.gameObject);
        Btn("Share", share, ui.ShareImage);
        // Continue gets no listener here; the same button is set below as continueButton, its
        // object as Next, and its label as nextButtonText.
        Button next = Btn("Continue", over.gameObject, null);
        Set(over, "nextButtonText", Label("ContinueText", next.gameObject, "Continue"));
        Set(over, "labelObjects", new[] { Label("ScoreLabel", over.gameObject, "Score").gameObject, Label("SpeedLabel", over.gameObject, "Speed").gameObject });
        Set(over, "textContainersObjects", new[] { scoreBox, speedBox });
        GameObject tutorialComplete = Label("TutorialComplete", over.gameObject, "Tutorial complete!").gameObject;
        tutorialComplete.SetActive(false);
        Set(over, "tutorialCompleteText", tutorialComplete);
        Set(over, "gameUiController", ui);
        Image image = Obj("Background", over.gameObject).AddComponent<Image>();
        Set(over, "bgImage", image);
        Set(over, "bgs", new[] { new Sprite("lose", new Vector2(400, 600)), new Sprite("win", new Vector2(400, 600)) });
        Set(over, "titleText", Label("Title", over.gameObject, ""));
        Set(over, "scoreText", Label("FinalScore", scoreBox, ""));
        Set(over, "speedText", Label("FinalSpeed", speedBox, ""));
        Set(over, "continueButton", next);
        Set(over, "shareContainer", share);
        Set(over, "Next", next.gameObject);

        Set(ui, "tutorialHelpDialog", help);
        Set(ui, "pauseDialog", pause);
        Set(ui, "gameOverDialog", over);
        Set(ui, "shareUtils", ui.gameObject.AddComponent<ShareUtils>());
    }

    /// <summary>
    /// The parent is set first, so the x and y given are world positions. SetActive comes last,
    /// while the object still has no components, so it sends no OnEnable or OnDisable.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent == null ? null : parent.transform);
        g.transform.position = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(string name, GameObject parent, UnityAction onClick)
    {
        GameObject g = Obj(name, parent);
        g.AddComponent<MenuButtonListener>();
        Button button = g.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>An inactive dialog whose "exit" clip ends in DisableGameObject.</summary>
    static T Dialog<T>(string name, GameObject background) where T : MainDialog, new()
    {
        GameObject g = Obj(name, null, false);
        g.AddComponent<Animator>().runtimeAnimatorController = Controller("exit", "DisableGameObject");
        g.AddComponent<ObjectDisable>();
        T dialog = g.AddComponent<T>();
        dialog.dailogBG = background;
        return dialog;
    }

    /// <summary>Clips by name, each with the event it ends in (null for none), a quarter second in.</summary>
    static RuntimeAnimatorController Controller(params string[] clipsAndEvents)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.animationClips = new AnimationClip[clipsAndEvents.Length / 2];
        for (int i = 0; i < controller.animationClips.Length; i++)
        {
            string method = clipsAndEvents[2 * i + 1];
            controller.animationClips[i] = new AnimationClip { name = clipsAndEvents[2 * i] };
            if (method != null)
                controller.animationClips[i].events = new[] { new AnimationEvent { functionName = method, time = 0.25f } };
        }
        return controller;
    }

    /// <summary>Sets a field as the editor does, private ones too.</summary>
    static void Set(object target, string field, object value)
    {
        // A missing field gives a null FieldInfo and a NullReferenceException. Private fields
        // declared in a base class are not found, because GetField returns only inherited fields
        // that are not private.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
