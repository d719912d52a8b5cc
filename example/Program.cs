/*
 * Runs the game as a console program: Main starts it on a data folder, then passes each line read
 * from standard input to Command until input ends. Start points the saved data at the folder,
 * registers the Scenes builders as scenes 0 and 1, and steps one frame. In that frame the frame
 * loop builds scene 0 and runs its Start methods. A command can step frames, print the screen that
 * Show gathers from active objects, or inject one input and then step one frame.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Lean;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It gives the engine the builders of the two scenes, loads
/// scene 0, steps frames and turns typed lines into input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "savedata");
        string line;
        while ((line = Console.ReadLine()) != null) Command(line);
    }

    /// <summary>Starts the game on a data folder: a new folder is a new player.</summary>
    public static void Start(string folder)
    {
        // CreateDirectory also returns a folder that already exists, so a folder whose prefs.txt
        // was saved earlier resumes that player.
        Application.persistentDataPath = Directory.CreateDirectory(folder).FullName;
        SceneManager.builders[0] = Scenes.Map;
        SceneManager.builders[1] = Scenes.Game;
        // LoadLevel only records the index; the frame below performs the load, since each Step
        // loads a pending scene before Start and Update.
        Application.LoadLevel(0);
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    /// <summary>One typed line; input is followed by one frame.</summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so extra spaces do no harm and a blank line leaves name empty
        // and prints nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length > 0 ? words[0] : "";
        if (name == "frames" && words.Length == 2) Frames(int.Parse(words[1]));
        else if (name == "show") Console.Write(Show());
        else if (name == "escape" || name == "swipe" && words.Length == 3 || name == "click" && words.Length >= 2)
        {
            // && binds before ||, so the test above accepts escape, swipe with exactly two more
            // words, or click with at least one; "swipe left" alone gets the usage line.
            if (name == "escape") Engine.PressKey(KeyCode.Escape);
            else if (name == "swipe") Swipe(words[1], int.Parse(words[2]));
            else Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
            // A pressed key is only visible to Input.GetKeyDown during the next Step, which clears
            // it at its end.
            Frames(1);
        }
        else if (name != "") Console.WriteLine("commands: frames N | swipe left|right|down SLOT | escape | click NAME [K] | show");
    }

    /// <summary>A finger swipe that starts over column slot 0 to 3.</summary>
    static void Swipe(string direction, int slot)
    {
        if (direction != "left" && direction != "right" && direction != "down")
        {
            Console.WriteLine("swipe left, right or down");
            return;
        }
        // For example, swipe right 2 gives a delta of (100, 0) starting at x 300, y 300.
        Vector2 delta = direction == "left" ? new Vector2(-100, 0) : direction == "right" ? new Vector2(100, 0) : new Vector2(0, -100);
        LeanTouch.OnFingerSwipe?.Invoke(new LeanFinger { SwipeDelta = delta, StartScreenPosition = new Vector2(Scenes.SlotX(slot), 300) });
    }

    /// <summary>The event system's click on the K-th (from 0) active button of that name.</summary>
    static void Click(string name, int k)
    {
        // Only buttons on active objects count, in the order their objects were made, so K tells
        // apart buttons that share a name; a K past the last one gives null.
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.gameObject.name == name).ElementAtOrDefault(k);
        if (button == null)
        {
            Console.WriteLine("no active button " + name);
            return;
        }
        // Pointer down, then pointer up, go to every handler on the object, then onClick runs, in
        // the order a real tap produces them.
        foreach (IPointerDownHandler handler in button.gameObject.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(new PointerEventData());
        foreach (IPointerUpHandler handler in button.gameObject.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(new PointerEventData());
        button.onClick.Invoke();
    }

    /// <summary>The board's falling pair.</summary>
    public static IList Falling(GameController game)
    {
        return (IList)typeof(GameController).GetField("currentItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
    }

    /// <summary>The screen as text: dialogs, texts, buttons, and the board bottom to top with the tutorial's hand.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (MonoBehaviour dialog in UnityEngine.Object.FindObjectsOfType<MainDialog>().Concat<MonoBehaviour>(UnityEngine.Object.FindObjectsOfType<IAPBanner>()))
            screen.AppendLine("dialog " + dialog.gameObject.name);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            screen.AppendLine("text " + text.gameObject.name + ": " + text.text);
        screen.AppendLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name).Distinct()));
        GameController game = UnityEngine.Object.FindObjectsOfType<GameController>().FirstOrDefault();
        // The map scene has no GameController, so there the screen ends after the buttons.
        if (game == null) return screen.ToString();
        // Columns are ordered by Col, the slot each one stands in, not by the order they were
        // made.
        foreach (ColController col in UnityEngine.Object.FindObjectsOfType<ColController>().OrderBy(c => c.Col))
        {
            screen.Append("column " + col.Col + ":");
            foreach (GameSymbol symbol in col.transform.Cast<Transform>().Select(t => t.GetComponent<GameSymbol>()).OrderBy(s => s.transform.position.y))
                screen.Append(" " + symbol.Renderer.sprite.name);
            screen.AppendLine();
        }
        // The column is worked back from the hand's x: with slot 0 at 100 and 100 per slot, x 300
        // prints column 2.
        foreach (Animator hand in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.gameObject.name == "TutorialHand"))
            screen.AppendLine("tutorial hand over column " + ((hand.transform.position.x - Scenes.SlotX(0)) / 100).ToString("0")
                + string.Concat(hand.GetCurrentAnimatorClipInfo(0).Select(info => " swiping " + info.clip.name)));
        foreach (GameSymbol symbol in Falling(game))
            screen.AppendLine("falling " + symbol.Renderer.sprite.name + " over column " + symbol.Col + " at height " + symbol.transform.position.y.ToString("0"));
        return screen.ToString();
    }
}
