using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Harness
{
    public static StringWriter Log;

    // As a new start of the program: every static field of the game and the stand-ins back to its
    // first value, on the data folder given, or on a new one for a new player. Returns the folder.
    public static string Restart(string folder = null)
    {
        foreach (Assembly a in new[] { typeof(DataManager).Assembly, typeof(GameObject).Assembly })
            foreach (Type t in a.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer != null)
                    unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
            }
        Application.persistentDataPath = folder ?? Directory.CreateTempSubdirectory("game").FullName;
        Console.SetOut(Log = new StringWriter());
        return Application.persistentDataPath;
    }

    // Starts the example on the map; a player who has seen the tutorial unless told otherwise.
    public static string Start(string folder = null, bool seenTutorial = true)
    {
        folder = Restart(folder);
        Program.Start(folder);
        DataManager.Instance.PlayerData.HasSeenTutorial |= seenTutorial;
        return folder;
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Command(line);
    }

    public static string Show() { return Program.Show(); }

    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++) Engine.Step();
        Assert.True(done());
    }

    public static T Find<T>() { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(); }

    public static PlayerLevelData Level(int episode, int level) { return DataManager.Instance.PlayerData.Episodes[episode].Levels[level]; }

    // The falling pair.
    public static List<GameSymbol> Falling()
    {
        return Program.Falling(Find<GameController>()).Cast<GameSymbol>().ToList();
    }

    // The symbols stacked on the column in slot 0 to 3, bottom to top.
    public static List<GameSymbol> Pile(int slot)
    {
        ColController col = UnityEngine.Object.FindObjectsOfType<ColController>().Single(c => c.Col == slot);
        return col.transform.Cast<Transform>().Select(t => t.GetComponent<GameSymbol>()).OrderBy(s => s.transform.position.y).ToList();
    }

    public static int[] Symbols(int slot) { return Pile(slot).Select(s => s.SymbolIndex).ToArray(); }

    // Sets a falling symbol as if it had spawned with this symbol over this slot, at this height.
    public static void Put(GameSymbol symbol, int slot, int index, float y = 990)
    {
        symbol.Col = slot;
        symbol.SymbolIndex = index;
        symbol.transform.position = new Vector3(Scenes.SlotX(slot), y, 0);
    }

    // Whether the falling pair stays where it is for half a second.
    public static bool Still()
    {
        float y = Falling()[0].transform.position.y;
        Program.Frames(30);
        return Falling()[0].transform.position.y == y;
    }

    // A symbol other than the top of the slot's pile and other than a magnet.
    public static int Other(int slot) { return Pile(slot).Count > 0 && Pile(slot).Last().SymbolIndex == 0 ? 1 : 0; }
    public static int Top(int slot) { return Pile(slot).Last().SymbolIndex; }

    // Swipes down and steps until the falling pair has landed and the next one falls.
    public static void Drop()
    {
        List<GameSymbol> pair = Falling();
        Run("swipe down 0");
        Until(() => Falling().Count > 0 && !Falling().Intersect(pair).Any());
    }

    // Drops magnets over slots 0 and 1; with no 4 below, each removes only itself.
    public static void DropMagnets()
    {
        Put(Falling()[0], 0, 5);
        Put(Falling()[1], 1, 5);
        Drop();
    }
}
