/*
 * Runs a game of falling symbols in columns, in rounds. GenerateDropSet moves the queued set into
 * currentItems, starts DropMonsters and queues a new set. DropMonsters calls GenerateDropSet again
 * once every falling symbol has landed, so rounds chain until gameOver is set. Landed symbols sit
 * in one Stack per screen slot, and topElements holds each slot's landing height. A left or right
 * swipe calls SwapCols, which slides two column objects and swaps their entries in colObjects,
 * topElements and itemsStacks, so an array index keeps meaning a screen slot. In tutorial mode,
 * scripted sets and a hand hint pause the fall until the expected swipes are made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameController : MonoBehaviour {

    /// <summary>
    /// These action codes are stored in the y of each tutorialActionToMake entry and passed to
    /// ActivateHandCoroutine to pick the hand animation trigger.
    /// </summary>
    private const short ACTION_SWIPE_LEFT = 0;
    private const short ACTION_SWIPE_RIGHT = 1;
    private const short ACTION_SWIPE_DOWN = 2;

    private const bool _DEBUG_WIN = false;
    /// <summary>
    /// A non-matching symbol that lands on a stack already holding this many symbols causes a loss.
    /// Start also builds this many background grid cells per column.
    /// </summary>
    private const int _MAX_ITEMS_PER_COL = 8;

    /// <summary>
    /// Copied from DataManager in Start; it selects the scripted tiers, the scripted sets and the
    /// tutorial swipe checks.
    /// </summary>
    private bool _IS_TUTORIAL;

    [SerializeField]
    private GameObject gridCellPrefab;

    [SerializeField]
    private GameUiController gameUiController;

    [SerializeField]
    private UiElements uiElements;

    [SerializeField]
    private Sprite[] symbolsSprites;

    [SerializeField]
    private RuntimeAnimatorController[] symbolsAnimatorControllers;

    [SerializeField]
    private GameObject[] colObjects;

    [SerializeField]
    private GameObject monsterPoolerPrefab;

    [SerializeField]
    private GameObject tutorialHandObject;

    [SerializeField]
    private GameObject[] spawnPoints;

    private NewObjectPoolerScript monstersPooler;

    /// <summary>
    /// Symbols per set. GenerateNextSet takes each column at most once, so this must not exceed the
    /// column count.
    /// </summary>
    private int noItemsToPull = 2;

    public LayerMask LayerMask = -5;

    /// <summary>
    /// A fixed per-frame step factor used instead of frame time. Each frame a symbol falls
    /// moveSymbolBy * 0.0018, whatever the frame rate.
    /// </summary>
    private float deltaTime = 0.0018f;
    private ArrayList nextItems;
    private ArrayList currentItems;
    /// <summary>
    /// Points for a plain match; bonusScore is added on top when an index-5 symbol clears down to
    /// an index-4 symbol.
    /// </summary>
    private int scoreToAdd = 1;

    private int bonusScore = 5;

    /// <summary>
    /// Holds the slot indices 0..n-1, copied as the candidate columns each time a set is generated.
    /// </summary>
    private int[] startCols;

    // The top y position of the row where the first symbol should be placed
    private float[] topElements;

    /// <summary>
    /// Read from the prefab's renderer bounds. Stacked symbols sit 2 * this apart, so each removal
    /// lowers topElements by twice this value.
    /// </summary>
    private float gameSymbolHeight;
    /// <summary>
    /// moveSymbolBy is the normal fall speed per unit of deltaTime and follows the level speed;
    /// moveSymbolByDrop is the fast speed used while isDrop is set.
    /// </summary>
    private float moveSymbolBy;
    private float moveSymbolByDrop;
    private bool isDrop;

    // Keeps a Y visible symbol pile for each column
    private ArrayList itemsStacks;

    private int swapCounter;
    private float baseSpeed;
    /// <summary>
    /// hitCounter counts drop sets; lastHitUpdate is the count at the last speed increase.
    /// </summary>
    private int hitCounter;
    private int lastHitUpdate;

    /// <summary>
    /// Once set, it stops DropMonsters from moving symbols, stops the chaining of sets and makes
    /// swipes be ignored.
    /// </summary>
    private bool gameOver;

    /// <summary>
    /// Counts the tutorial sets generated. Start generates set 1 and the first drop generates set
    /// 2, so step 0 of tutorialActionToMake is shown while set 1 falls.
    /// </summary>
    private int tutorialIndex;

    /// <summary>
    /// Scripted (column, symbol index) entries, used front first, two per set while noItemsToPull
    /// is 2, so the eight entries script the first four tutorial sets.
    /// </summary>
    private ArrayList tutorialItemsToAdd = new ArrayList {
        new Vector3(1, 1, 0),
        new Vector3(3, 2, 0),
        new Vector3(1, 0, 0),
        new Vector3(3, 2, 0),
        new Vector3(0, 3, 0),
        new Vector3(2, 1, 0),
        new Vector3(1, 5, 0),
        new Vector3(3, 2, 0)
    };

    /// <summary>
    /// There is one list per tutorial step, starting from tutorialIndex 2. Each entry is (column,
    /// action), where the action is 0 for a left swipe, 1 for a right swipe and 2 for a down swipe.
    /// Entries are removed as the player performs them.
    /// </summary>
    private ArrayList tutorialActionToMake = new ArrayList {
        new ArrayList { new Vector3(0, 1, 0), new Vector3(2, 1, 0), new Vector3(1, 2, 0) },
        new ArrayList { new Vector3(0, 1, 0) },
        new ArrayList { new Vector3(1, 0, 0) },
        new ArrayList { new Vector3(0, 1, 0) }
    };
    /// <summary>
    /// Set while the hand hint is waiting; DropMonsters moves nothing until the last expected swipe
    /// of the step clears it.
    /// </summary>
    private bool isTutorialPause = false;

    // Use this for initialization
    void Start() {
        IABHandler.Instance.LogLevel(DataManager.Instance.CurrentEpisodeData.Id, DataManager.Instance.CurrentLevelData.Id);
        IABHandler.Instance.AdScript.HideBanner();
        AudioManager.Instance.RePlayGameMusic();
        _IS_TUTORIAL = DataManager.Instance.IsTutorial;
        if (_IS_TUTORIAL) {
            gameUiController.ShowTutorialHelpGame();
        }
        gameOver = false;
        itemsStacks = new ArrayList();
        // Adding 0 only refreshes the score text with the stored score.
        UpdateScore(0);
        GameSymbol tmpSymbol = monsterPoolerPrefab.GetComponent<GameSymbol>();

        hitCounter = 0;
        lastHitUpdate = 0;

        gameSymbolHeight = tmpSymbol.Renderer.bounds.max.y;
        // The speed of the falling symbols.
        moveSymbolBy = gameSymbolHeight * DataManager.Instance.CurrentSpeed;
        // Swipe-down speed, independent of the level speed. With a height of 0.5, a dropping
        // symbol moves 0.5 * 300 * 0.0018 = 0.27 units per frame.
        moveSymbolByDrop = gameSymbolHeight * 300;

        baseSpeed = DataManager.Instance.CurrentSpeed;

        topElements = new float[colObjects.Length];
        startCols = new int[colObjects.Length];

        for (int i = 0; i < startCols.Length; i++) {
            startCols[i] = i;
            // Every slot starts from column 0's y. The first symbol lands at topElements + height,
            // which is exactly that y.
            topElements[i] = colObjects[0].transform.position.y - gameSymbolHeight;
            itemsStacks.Add(new Stack());
        }

        // Background grid cells, spaced 2 * height apart to match the stack spacing. They are not
        // parented to the columns, so they stay put when columns swap.
        for (int i = 0; i < colObjects.Length; i++) {
            for (int j = 0; j < _MAX_ITEMS_PER_COL; j++) {
                GameObject tmpGridcell = Instantiate(gridCellPrefab);
                tmpGridcell.SetActive(true);
                tmpGridcell.transform.position = new Vector3(colObjects[i].transform.position.x, colObjects[i].transform.position.y + j * (gameSymbolHeight * 2), colObjects[i].transform.position.z);
            }
        }
        currentItems = new ArrayList();
        nextItems = new ArrayList();

        // Subscribe to events
        LeanTouch.OnFingerSwipe += OnFingerSwipe;

        // Init object pooler
        monstersPooler = new NewObjectPoolerScript(monsterPoolerPrefab, 20, true, true);

        // Level tier N prefills N+1 symbols per column; a negative tier leaves the columns empty.
        if (DataManager.Instance.CurrentLevelTier >= 0) {
            if (_IS_TUTORIAL) {
                AddTiersTutorial(DataManager.Instance.CurrentLevelTier + 1);
            } else {
                AddTiers(DataManager.Instance.CurrentLevelTier + 1);
            }
        }

        if (_IS_TUTORIAL) {
            GenerateNextSetTutorial();
        } else {
            GenerateNextSet();
        }

        // The first call starts the round loop: it drops the set just generated and queues
        // another.
        GenerateDropSet();

        // Shown with three digits, so a speed of 7 reads "007".
        uiElements.speedText.text = string.Format("{0:000}", (int)baseSpeed);
    }

    /// <summary>
    /// Prefills each column with noTiers symbols from indices 0 to 3, stacked upward the same way
    /// landed symbols are. Each pick excludes the index just placed below it, so no two adjacent
    /// symbols match. Example: after a 2 the candidates are {0,1,3}.
    /// </summary>
    private void AddTiers(int noTiers) {
        int[] colSymbols = { 0, 1, 2, 3 };
        ArrayList tmpColSymbols = new ArrayList();
        for (int i = 0; i < startCols.Length; i++) {
            int prevIdx = -1;
            for (int j = 0; j < noTiers; j++) {
                tmpColSymbols.Clear();
                tmpColSymbols.AddRange(colSymbols);
                if (prevIdx >= 0) {
                    // ArrayList.Remove removes by value, so this drops the symbol index just
                    // placed, not a position.
                    tmpColSymbols.Remove(prevIdx);
                }
                int randomIndex = Random.Range(0, tmpColSymbols.Count);
                int symbolIndex = (int)tmpColSymbols[randomIndex];
                prevIdx = symbolIndex;

                GameObject tmpGameObject = monstersPooler.GetPooledObject();
                tmpGameObject.SetActive(true);

                GameSymbol gameSymbol = tmpGameObject.GetComponent<GameSymbol>();
                gameSymbol.Col = i;
                gameSymbol.SymbolIndex = symbolIndex;
                gameSymbol.Renderer.sprite = symbolsSprites[symbolIndex];
                gameSymbol.Anim.runtimeAnimatorController = symbolsAnimatorControllers[symbolIndex];
                Stack colStack = (Stack)itemsStacks[gameSymbol.Col];

                gameSymbol.transform.SetParent(colObjects[gameSymbol.Col].transform);
                // Placed one step above the current top, then local x is zeroed to line up with
                // the column. Trace: topElements = y0 - h places the first symbol at y0 and sets
                // topElements to y0 + h, so the next one lands at y0 + 2h.
                gameSymbol.transform.position = new Vector3(gameSymbol.transform.position.x, topElements[gameSymbol.Col] + gameSymbolHeight, gameSymbol.transform.position.z);
                gameSymbol.transform.localPosition = new Vector3(0, gameSymbol.transform.localPosition.y, gameSymbol.transform.localPosition.z);

                topElements[gameSymbol.Col] = gameSymbol.transform.position.y + gameSymbolHeight;

                colStack.Push(gameSymbol);
            }
        }
    }

    /// <summary>
    /// Fixed tutorial prefill. i % startCols.Length is just i, so column i gets colSymbols[i]
    /// repeated noTiers times; colSymbols must be at least as long as the column count.
    /// </summary>
    private void AddTiersTutorial(int noTiers) {
        int[] colSymbols = { 1, 4, 2, 1 };
        ArrayList tmpColSymbols = new ArrayList();
        for (int i = 0; i < startCols.Length; i++) {
            int prevIdx = -1;
            for (int j = 0; j < noTiers; j++) {
                tmpColSymbols.Clear();
                tmpColSymbols.AddRange(colSymbols);

                int index = i % startCols.Length;
                int symbolIndex = (int)tmpColSymbols[index];
                prevIdx = symbolIndex;

                GameObject tmpGameObject = monstersPooler.GetPooledObject();
                tmpGameObject.SetActive(true);

                GameSymbol gameSymbol = tmpGameObject.GetComponent<GameSymbol>();
                gameSymbol.Col = i;
                gameSymbol.SymbolIndex = symbolIndex;
                gameSymbol.Renderer.sprite = symbolsSprites[symbolIndex];
                gameSymbol.Anim.runtimeAnimatorController = symbolsAnimatorControllers[symbolIndex];
                Stack colStack = (Stack)itemsStacks[gameSymbol.Col];

                gameSymbol.transform.SetParent(colObjects[gameSymbol.Col].transform);
                gameSymbol.transform.position = new Vector3(gameSymbol.transform.position.x, topElements[gameSymbol.Col] + gameSymbolHeight, gameSymbol.transform.position.z);
                gameSymbol.transform.localPosition = new Vector3(0, gameSymbol.transform.localPosition.y, gameSymbol.transform.localPosition.z);

                topElements[gameSymbol.Col] = gameSymbol.transform.position.y + gameSymbolHeight;

                colStack.Push(gameSymbol);
            }
        }
    }

    /// <summary>
    /// Works like GenerateNextSet, except that front entries of tutorialItemsToAdd fix the column
    /// and symbol. Scripted picks are not removed from the candidates, so randomColIndex indexes
    /// the full slot list and equals the column. Once the list is used up, picks become random and
    /// distinct.
    /// </summary>
    private void GenerateNextSetTutorial() {
        ArrayList tmpStartCols = new ArrayList();
        tmpStartCols.AddRange(startCols);
        nextItems.Clear();

        // Counts the tutorial sets. The hand hints use tutorialIndex - 2 as their step.
        tutorialIndex++;
        // The hand for the new step appears after a one-second delay.
        StartCoroutine("ShowTutorialHandCoroutine");

        for (int i = 0; i < noItemsToPull; i++) {
            int randomColIndex = 0;
            int symbolIndex = 0;
            bool isCommonItem = false;
            if (tutorialItemsToAdd.Count > 0) {
                Vector3 tmpVect = (Vector3)tutorialItemsToAdd[0];
                randomColIndex = (int)tmpVect.x;
                symbolIndex = (int)tmpVect.y;
                tutorialItemsToAdd.RemoveAt(0);
                isCommonItem = false;
            } else {
                randomColIndex = Random.Range(0, tmpStartCols.Count);
                symbolIndex = Random.Range(0, symbolsSprites.Length);
                isCommonItem = true;
            }
            int colIndex = (int)tmpStartCols[randomColIndex];
            if (isCommonItem) {
                tmpStartCols.RemoveAt(randomColIndex);
            }
            GameObject tmpGameObject = monstersPooler.GetPooledObject();
            tmpGameObject.SetActive(true);

            GameSymbol gameSymbol = tmpGameObject.GetComponent<GameSymbol>();
            gameSymbol.Col = colIndex;
            gameSymbol.SymbolIndex = symbolIndex;
            gameSymbol.Renderer.sprite = symbolsSprites[symbolIndex];
            gameSymbol.Anim.runtimeAnimatorController = symbolsAnimatorControllers[symbolIndex];
            nextItems.Add(gameSymbol);

            tmpGameObject.transform.position = new Vector3(spawnPoints[colIndex].transform.position.x, spawnPoints[colIndex].transform.position.y, tmpGameObject.transform.position.z);
        }
    }

    private IEnumerator ShowTutorialHandCoroutine() {
        yield return new WaitForSeconds(1f);
        ShowTutorialHand();
    }

    /// <summary>
    /// Counts the set for the speed-up, then copies the queued set into currentItems. The copy is
    /// needed because the generator called next clears and refills nextItems.
    /// </summary>
    public void GenerateDropSet() {
        hitCounter++;
        updateSpeed();

        currentItems.Clear();
        currentItems.AddRange(nextItems);

        StartCoroutine("DropMonsters");

        if (_IS_TUTORIAL) {
            GenerateNextSetTutorial();
        } else {
            GenerateNextSet();
        }
    }

    /// <summary>
    /// Removing each chosen slot from the candidates puts the set's symbols in distinct columns.
    /// Symbol indices range over the whole sprite array, so indices 4 and 5, which DropMonsters
    /// treats specially, can appear.
    /// </summary>
    private void GenerateNextSet() {
        ArrayList tmpStartCols = new ArrayList();
        tmpStartCols.AddRange(startCols);
        nextItems.Clear();

        for (int i = 0; i < noItemsToPull; i++) {
            int randomColIndex = Random.Range(0, tmpStartCols.Count);
            int colIndex = (int)tmpStartCols[randomColIndex];

            int symbolIndex = Random.Range(0, symbolsSprites.Length);
            tmpStartCols.RemoveAt(randomColIndex);

            GameObject tmpGameObject = monstersPooler.GetPooledObject();
            tmpGameObject.SetActive(true);

            GameSymbol gameSymbol = tmpGameObject.GetComponent<GameSymbol>();
            gameSymbol.Col = colIndex;
            gameSymbol.SymbolIndex = symbolIndex;
            gameSymbol.Renderer.sprite = symbolsSprites[symbolIndex];
            gameSymbol.Anim.runtimeAnimatorController = symbolsAnimatorControllers[symbolIndex];
            nextItems.Add(gameSymbol);

            // A queued symbol waits at its column's spawn point until GenerateDropSet moves it
            // into currentItems.
            tmpGameObject.transform.position = new Vector3(spawnPoints[colIndex].transform.position.x, spawnPoints[colIndex].transform.position.y, tmpGameObject.transform.position.z);
        }
    }

    /// <summary>
    /// Per-frame fall loop: it waits one frame, then on each unpaused frame moves every falling
    /// symbol down, using at least the drop speed while isDrop is set. It ends when currentItems is
    /// empty, then runs the clear check and chains the next round.
    /// </summary>
    private IEnumerator DropMonsters() {
        yield return null;
        while (currentItems.Count > 0) {
            if (!gameUiController.IsPaused && !gameOver && !isTutorialPause) {
                float symbolMoveSpeed = moveSymbolBy;
                if (isDrop) {
                    if (symbolMoveSpeed < moveSymbolByDrop) {
                        symbolMoveSpeed = moveSymbolByDrop;
                    }
                }
                for (int i = 0; i < currentItems.Count; i++) {
                    GameSymbol gameSymbol = currentItems[i] as GameSymbol;
                    // If this frame's step would pass the slot's landing height (topElements +
                    // height), the symbol snaps onto it instead of overshooting.
                    if (gameSymbol.transform.position.y - symbolMoveSpeed * deltaTime < topElements[gameSymbol.Col] + gameSymbolHeight) {
                        gameSymbol.transform.position = new Vector3(gameSymbol.transform.position.x, topElements[gameSymbol.Col] + gameSymbolHeight, gameSymbol.transform.position.z);
                        Stack colStack = (Stack)itemsStacks[gameSymbol.Col];
                        // Parenting to the column object makes the symbol slide with the column on
                        // a swap and lets SwapIndexes find it among the column's children.
                        gameSymbol.transform.SetParent(colObjects[gameSymbol.Col].transform);
                        gameSymbol.transform.localPosition = new Vector3(0, gameSymbol.transform.localPosition.y, gameSymbol.transform.localPosition.z);
                        currentItems.RemoveAt(i);
                        // Restarts the scan from index 0, because RemoveAt shifted the later items
                        // down.
                        i = -1;
                        if (colStack.Count > 0) {
                            GameSymbol topSymbol = colStack.Peek() as GameSymbol;
                            // Index 5 enumerates the stack top-down, and noElements counts up to
                            // the first index-4 symbol. Trace: top A, then a 4 gives noElements =
                            // 2; A and the 4 are popped, topElements drops 4h, and the score rises
                            // by 5 + (2-1)*1 = 6.
                            if (gameSymbol.SymbolIndex == 5) {
                                int noElements = 0;
                                bool hasDownMagnet = false;
                                foreach (GameSymbol stackSymbol in colStack) {
                                    noElements++;
                                    if (stackSymbol.SymbolIndex == 4) {
                                        UpdateScore(bonusScore);
                                        // Runs noElements+1 times but pops only noElements times,
                                        // so removal ends with the index-4 symbol. The break right
                                        // after stops enumerating the modified stack.
                                        for (int j = 0; j <= noElements; j++) {
                                            topSymbol.transform.SetParent(null);
                                            topSymbol.Anim.SetTrigger("kill");
                                            if (j < noElements) {
                                                topElements[topSymbol.Col] = topElements[topSymbol.Col] - 2 * gameSymbolHeight;
                                                topSymbol = colStack.Pop() as GameSymbol;
                                            }
                                        }
                                        UpdateScore((noElements - 1) * scoreToAdd);
                                        hasDownMagnet = true;
                                        break;
                                    }
                                }
                                // The index-5 symbol never stays; if no 4 was found, it is the
                                // only one removed.
                                gameSymbol.transform.SetParent(null);
                                gameSymbol.Anim.SetTrigger("kill");
                                if (!hasDownMagnet) {
                                    AudioManager.Instance.PlayMagnetRemoved();
                                } else {
                                    AudioManager.Instance.PlayTwoMagnets();
                                }
                            } else if (topSymbol.SymbolIndex == gameSymbol.SymbolIndex) {
                                UpdateScore(scoreToAdd);
                                topSymbol.transform.SetParent(null);
                                gameSymbol.transform.SetParent(null);
                                topSymbol.Anim.SetTrigger("kill");
                                gameSymbol.Anim.SetTrigger("kill");
                                topElements[gameSymbol.Col] = topElements[gameSymbol.Col] - 2 * gameSymbolHeight;
                                colStack.Pop();
                                AudioManager.Instance.PlayMonsterRemoved();
                            } else {
                                // Checked before the push: with 8 already stacked, a non-matching
                                // ninth symbol causes the loss and is still pushed.
                                if (colStack.Count >= _MAX_ITEMS_PER_COL) {
                                    GameOver(false);
                                }
                                colStack.Push(gameSymbol);
                                topElements[gameSymbol.Col] = gameSymbol.transform.position.y + gameSymbolHeight;
                                AudioManager.Instance.PlayMonsterHit();
                            }
                        } else {
                            // On an empty column, an index-5 symbol is removed alone; any other
                            // symbol becomes the first one stacked.
                            if (gameSymbol.SymbolIndex == 5) {
                                gameSymbol.transform.SetParent(null);
                                gameSymbol.Anim.SetTrigger("kill");
                                AudioManager.Instance.PlayMagnetRemoved();
                            } else {
                                topElements[gameSymbol.Col] = gameSymbol.transform.position.y + gameSymbolHeight;
                                colStack.Push(gameSymbol);
                                AudioManager.Instance.PlayMonsterHit();
                            }
                        }
                    } else {
                        if (currentItems.Count > 0) {
                            gameSymbol.transform.position = new Vector3(gameSymbol.transform.position.x, gameSymbol.transform.position.y - symbolMoveSpeed * deltaTime, gameSymbol.transform.position.z);
                        }
                    }
                }
            }
            yield return null;
        }

        // The drop speed lasts only for the set during which the swipe happened.
        isDrop = false;

        // Check if all items are in place
        if (DataManager.Instance.IsTierLevel) {
            CheckLevelCleared();
        }

        // Get next items in _nextItems and update the queue
        if (!gameOver) {
            // GameOver ends the chain here, so no further set is dropped.
            GenerateDropSet();
        }
    }

    /// <summary>
    /// Swaps the indexes of the cols
    /// </summary>
    /// <param name="colIndex0">Col index 0.</param>
    /// <param name="colIndex1">Col index 1.</param>
    private void SwapCols(int colIndex0, int colIndex1) {
        // Two columns slide horizontally to each other's spawn x, keeping their own y and z.
        AudioManager.Instance.PlayMonsterSlide();
        swapCounter = 0;
        Vector3 col0StartPos = new Vector3(spawnPoints[colIndex0].transform.position.x, colObjects[colIndex0].transform.position.y, colObjects[colIndex0].transform.position.z);
        Vector3 col1StartPos = new Vector3(spawnPoints[colIndex1].transform.position.x, colObjects[colIndex1].transform.position.y, colObjects[colIndex1].transform.position.z);

        GameSymbol[] gameSymbol2Swap = new GameSymbol[2];
        GameObject[] gameObject2Swap = new GameObject[2];

        float symbolMoveSpeed = moveSymbolBy;
        if (isDrop) {
            if (symbolMoveSpeed < moveSymbolByDrop) {
                symbolMoveSpeed = moveSymbolByDrop;
            }
        }

        // A falling symbol is carried with its column only if this frame's step would already take
        // it below the other slot's landing height. Higher symbols keep their Col and x, so they
        // fall into whichever column moved into their slot. Per column the last qualifying symbol
        // found is the one carried.
        foreach (GameSymbol symbol in currentItems) {
            if (symbol.Col == colIndex0) {
                if (symbol.transform.position.y - symbolMoveSpeed * deltaTime < topElements[colIndex1] + gameSymbolHeight) {
                    gameSymbol2Swap[0] = symbol;
                    gameObject2Swap[0] = symbol.gameObject;
                }
            } else if (symbol.Col == colIndex1) {
                if (symbol.transform.position.y - symbolMoveSpeed * deltaTime < topElements[colIndex0] + gameSymbolHeight) {
                    gameSymbol2Swap[1] = symbol;
                    gameObject2Swap[1] = symbol.gameObject;
                }
            }
        }

        GameObject tmpObj0 = colObjects[colIndex0];
        GameObject tmpObj1 = colObjects[colIndex1];

        // Both slides run at once. SwapIndexes runs right away rather than after the animation, so
        // game logic sees the new layout while the columns are still moving.
        StartCoroutine("MoveColTo", new ArrayList { col0StartPos, col1StartPos, tmpObj0, gameObject2Swap[0] });
        StartCoroutine("MoveColTo", new ArrayList { col1StartPos, col0StartPos, tmpObj1, gameObject2Swap[1] });

        SwapIndexes(colIndex0, colIndex1, gameSymbol2Swap);
    }

    /// <summary>
    /// The arguments come packed in an ArrayList because StartCoroutine by name passes a single
    /// object: start, target, column object, and an optional carried symbol whose x follows the
    /// column.
    /// </summary>
    private IEnumerator MoveColTo(ArrayList args) {
        Vector3 startPos = (Vector3)args[0];
        Vector3 targetPos = (Vector3)args[1];
        GameObject colObject = (GameObject)args[2];
        GameObject gameObject2Swap = (GameObject)args[3];

        float startTime = Time.time;

        while ((Time.time - startTime) * 8 < 1) {
            // Lerp reaches its target 1/8 s after the start, and the loop ends then, even when a
            // newer swap moves the same column: the newer move ends last.
            float progressTime = (Time.time - startTime) * 8;
            colObject.transform.position = Vector3.Lerp(startPos, targetPos, progressTime);
            if (gameObject2Swap != null) {
                gameObject2Swap.transform.position = new Vector3(colObject.transform.position.x, gameObject2Swap.transform.position.y, gameObject2Swap.transform.position.z);
            }
            yield return null;
        }

        // Snaps to the exact target, because the last Lerp frame can stop short of progress 1.
        colObject.transform.position = targetPos;
        if (gameObject2Swap != null) {
            gameObject2Swap.transform.position = new Vector3(colObject.transform.position.x, gameObject2Swap.transform.position.y, gameObject2Swap.transform.position.z);
        }
    }

    /// <summary>
    /// Swaps every piece of per-slot state between two slots. Col is rewritten before colObjects is
    /// swapped, because each column's children are found through the old entries.
    /// </summary>
    private void SwapIndexes(int startColIndex, int endColIndex, GameSymbol[] gameSymbol2Swap) {
        if (gameSymbol2Swap[0] != null) {
            gameSymbol2Swap[0].Col = endColIndex;
        }
        if (gameSymbol2Swap[1] != null) {
            gameSymbol2Swap[1].Col = startColIndex;
        }

        // Landed symbols are this column's children, and each child must carry a GameSymbol.
        foreach (Transform child in colObjects[startColIndex].transform) {
            GameSymbol gameSymbol = child.gameObject.GetComponent<GameSymbol>();
            gameSymbol.Col = endColIndex;
        }
        foreach (Transform child in colObjects[endColIndex].transform) {
            GameSymbol gameSymbol = child.gameObject.GetComponent<GameSymbol>();
            gameSymbol.Col = startColIndex;
        }

        GameObject tmpObj = colObjects[startColIndex];
        colObjects[startColIndex] = colObjects[endColIndex];
        colObjects[endColIndex] = tmpObj;

        float tmpY = topElements[startColIndex];
        topElements[startColIndex] = topElements[endColIndex];
        topElements[endColIndex] = tmpY;

        object tmpStack = itemsStacks[startColIndex];
        itemsStacks[startColIndex] = itemsStacks[endColIndex];
        itemsStacks[endColIndex] = tmpStack;
        // The ColController.Col values are swapped so hit-tests report the slot each column now
        // occupies.
        ColController startColController = colObjects[startColIndex].GetComponent<ColController>();
        ColController endColController = colObjects[endColIndex].GetComponent<ColController>();
        int tmpIndex = startColController.Col;
        startColController.Col = endColController.Col;
        endColController.Col = tmpIndex;
    }

    // Use this to unsubscribe events
    void OnDisable() {
        LeanTouch.OnFingerSwipe -= OnFingerSwipe;
    }

    /// <summary>
    /// Classifies the swipe by its dominant axis; an exact diagonal (|x| == |y|) matches no branch.
    /// Left swaps with the slot to the left, right with the slot to the right, and down speeds up
    /// the current set. The column is found by a hit-test at the finger's start position.
    /// </summary>
    public void OnFingerSwipe(LeanFinger finger) {
        if (gameUiController.IsPaused || gameOver) {
            return;
        }
        string dir = string.Empty;
        bool swapCols = false;
        bool leftRight = false;
        bool swipeDown = false;
        Vector2 swipeDelta = finger.SwipeDelta;
        if (swipeDelta.x < -Mathf.Abs(swipeDelta.y)) {
            leftRight = true;
            swapCols = true;
            dir = "You swiped left!";
        } else if (swipeDelta.x > Mathf.Abs(swipeDelta.y)) {
            leftRight = true;
            swapCols = false;
            dir = "You swiped right!";
        } else if (swipeDelta.y > Mathf.Abs(swipeDelta.x)) {
            dir = "You swiped up!";
        } else if (swipeDelta.y < -Mathf.Abs(swipeDelta.x)) {
            dir = "You swiped down!";
            swipeDown = true;
            AudioManager.Instance.PlayMonsterSlide();
            isDrop = true;
        }

        Vector3 wp = Camera.main.ScreenToWorldPoint(new Vector3(finger.StartScreenPosition.x, finger.StartScreenPosition.y, 0));
        Vector2 touchPos = new Vector2(wp.x, wp.y);

        Collider2D collider2D = Physics2D.OverlapPoint(touchPos);

        // Within the tutorial step range, only the action at the head of the current step's list
        // is accepted.
        if (_IS_TUTORIAL && tutorialIndex - 2 < tutorialActionToMake.Count && tutorialIndex >= 2) {
            ArrayList actionsForStep = (ArrayList)tutorialActionToMake[tutorialIndex - 2];
            if (actionsForStep.Count > 0) {
                Vector3 currentAction = (Vector3)actionsForStep[0];
                if ((swipeDown && currentAction.y == ACTION_SWIPE_DOWN) || (leftRight && !swapCols && currentAction.y == ACTION_SWIPE_RIGHT) || (leftRight && swapCols && currentAction.y == ACTION_SWIPE_LEFT)) {
                    // A down swipe completes its entry wherever it starts; left and right also
                    // need the swipe to start on the expected column.
                    if (swipeDown && currentAction.y == ACTION_SWIPE_DOWN) {
                        actionsForStep.RemoveAt(0);
                    }
                    if (leftRight) {
                        if (collider2D != null) {
                            if (collider2D.gameObject.tag == "GameCol") {
                                ColController colController = collider2D.gameObject.GetComponent<ColController>();
                                if (colController.Col == currentAction.x) {
                                    actionsForStep.RemoveAt(0);
                                    if (swapCols && colController.Col > 0) {
                                        SwapCols(colController.Col, colController.Col - 1);
                                    } else if (colController.Col < colObjects.Length - 1) {
                                        SwapCols(colController.Col, colController.Col + 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Shows the hand again for the next pending action; once the step's list is empty, the
            // pause is lifted and the fall resumes.
            HideTutorialHand();
            if (actionsForStep.Count >= 1) {
                ShowTutorialHand();
            } else {
                isTutorialPause = false;
            }
        } else if (leftRight) {
            if (collider2D != null) {
                if (collider2D.gameObject.tag == "GameCol") {
                    ColController colController = collider2D.gameObject.GetComponent<ColController>();
                    // A left swipe on slot 0 or a right swipe on the last slot does nothing.
                    if (swapCols && colController.Col > 0) {
                        SwapCols(colController.Col, colController.Col - 1);
                    } else if (!swapCols && colController.Col < colObjects.Length - 1) {
                        SwapCols(colController.Col, colController.Col + 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the leading empty stacks and stops at the first non-empty one; only all stacks empty
    /// means a win. Example: counts (0,0,1,0) give itemsEmpty 2, not 4.
    /// </summary>
    public void CheckLevelCleared() {
        int itemsEmpty = 0;
        for (int i = 0; i < itemsStacks.Count; i++) {
            Stack colStack = (Stack)itemsStacks[i];
            if (colStack.Count != 0) {
                break;
            }
            itemsEmpty++;
        }
        if (itemsEmpty == itemsStacks.Count) {
            GameOver(true);
        }
    }

    /// <summary>
    /// Setting the flag halts the fall loop, blocks swipes and stops the chaining of sets.
    /// </summary>
    public void GameOver(bool hasWon) {
        gameOver = true;
        gameUiController.GameOver(hasWon);
    }

    /// <summary>
    /// Serializable so the two text fields can be assigned in the inspector.
    /// </summary>
    [Serializable]
    public class UiElements {

        public Text scoreText;
        public Text speedText;

    }

    /// <summary>
    /// Raises the speed by 1 once more than 8 sets have passed since the last raise, up to
    /// CurrentLevelMaxSpeed. Trace: lastHitUpdate 0 leads to a raise at hitCounter 9, then at 18.
    /// moveSymbolBy is recomputed because it caches the speed.
    /// </summary>
    public void updateSpeed() {
        if (hitCounter > lastHitUpdate + 8) {
            if (DataManager.Instance.CurrentSpeed < DataManager.Instance.CurrentLevelMaxSpeed) {
                lastHitUpdate = hitCounter;
                float speedToAdd = 1;

                DataManager.Instance.CurrentSpeed += speedToAdd;
                baseSpeed += speedToAdd;

                moveSymbolBy = gameSymbolHeight * DataManager.Instance.CurrentSpeed;
                uiElements.speedText.text = string.Format("{0:000}", (int)baseSpeed);
            }
        }
    }

    public void UpdateScore(int amount) {
        DataManager.Instance.CurrentScore += amount;
        uiElements.scoreText.text = DataManager.Instance.CurrentScore + "";
    }

    /// <summary>
    /// Moves the hand above the slot of the first pending action, pauses the fall and starts the
    /// hand animation a frame later. It does nothing outside the step range or when the step's list
    /// is empty.
    /// </summary>
    public void ShowTutorialHand() {
        int colIndex = 0;
        int actionType = 0;

        if (tutorialIndex >= 2) {
            if (tutorialIndex - 2 < tutorialActionToMake.Count) {
                ArrayList actionsForStep = (ArrayList)tutorialActionToMake[tutorialIndex - 2];
                if (actionsForStep.Count > 0) {
                    Vector3 currentAction = (Vector3)actionsForStep[0];
                    colIndex = (int)currentAction.x;
                    actionType = (int)currentAction.y;
                    tutorialHandObject.transform.position = new Vector3(colObjects[colIndex].transform.position.x, tutorialHandObject.transform.position.y, tutorialHandObject.transform.position.z);
                    isTutorialPause = true;
                    StartCoroutine("ActivateHandCoroutine", actionType);
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame before activating the hand, then fires the trigger that matches the action
    /// code.
    /// </summary>
    private IEnumerator ActivateHandCoroutine(int slideDirection) {
        yield return null;
        tutorialHandObject.SetActive(true);
        Animator anim = tutorialHandObject.GetComponent<Animator>();
        if (slideDirection == ACTION_SWIPE_LEFT) {
            anim.SetTrigger("left");
        } else if (slideDirection == ACTION_SWIPE_RIGHT) {
            anim.SetTrigger("right");
        } else if (slideDirection == ACTION_SWIPE_DOWN) {
            anim.SetTrigger("down");
        }
    }

    /// <summary>
    /// Called before every re-show, so only one hint is visible at a time.
    /// </summary>
    public void HideTutorialHand() {
        tutorialHandObject.SetActive(false);
    }
}
