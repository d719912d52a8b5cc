using System;
using System.IO;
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
}
