// Stand-in for the core of the Unity engine (namespace UnityEngine): objects, components, the
// scripts' messages, coroutines, the frame loop, scenes, time, input, saved preferences and
// resources. Unity is a host program that is not here: this runs the game's scripts the way it
// does, with only the members that the scripts and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, and any other Object fails the cast; Unity's
            // Instantiate also copies a component, with its object, or an asset.
            return (T)(Object)GameObject.Clone((GameObject)(Object)original);
        }

        // Destroys at the end of the frame, children too.
        public static void Destroy(Object obj)
        {
            // A component passed here is only flagged as destroyed and stays in its object's list,
            // so GetComponent still returns it; Unity removes it at the end of the frame.
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.Tree()) g.dying = true;
                Engine.destroying.Add(go);
            }
            else if ((object)obj != null) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            ((obj as Component)?.gameObject ?? (GameObject)obj).kept = true;
        }

        // The components of type T on active objects, in the order their objects were made.
        public static T[] FindObjectsOfType<T>()
        {
            // Creation order is this stub's own rule, since Unity promises no order for these
            // results.
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept, dying;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Change(() => activeSelf = value);
        }

        // Runs a change, then sends OnEnable/OnDisable to what it turned active or inactive.
        internal void Change(Action change)
        {
            List<GameObject> tree = Tree();
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != before[i]) tree[i].Notify(!before[i]);
        }

        internal void Notify(bool active)
        {
            foreach (Component c in components.ToList()) c.OnActive(active);
        }

        internal List<GameObject> Tree()
        {
            List<GameObject> list = new List<GameObject> { this };
            foreach (Transform child in transform) list.AddRange(child.gameObject.Tree());
            return list;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) c.OnActive(true);
            return c;
        }

        public void SendMessage(string methodName)
        {
            // A script without the method is skipped silently, where Unity's SendMessage by
            // default logs an error when nothing receives it.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName);
        }

        // Copies the object with its children and scripts; a field that points inside the
        // original points at the copy's counterpart.
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.name += "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object counterpart)) f.SetValue(c, counterpart);
            if (!Engine.loading)
                foreach (GameObject g in copy.Tree()) if (g.activeInHierarchy) g.Notify(true);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                Component k = c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        internal virtual void OnActive(bool active) { }
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    /// <summary>
    /// There is no enabled flag here, so a script can only be switched off together with its
    /// object, unlike Unity's Behaviour.enabled.
    /// </summary>
    public class Behaviour : Component { }

    // Positions only: no rotation, and the scale does not move the children.
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            gameObject.Change(() =>
            {
                Vector3 world = position;
                parent?.children.Remove(this);
                parent = newParent;
                newParent?.children.Add(this);
                if (worldPositionStays) position = world;
            });
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class MonoBehaviour : Behaviour
    {
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, enabledCalled, started;

        internal bool Live { get { return enabledCalled && !gameObject.dying && gameObject.activeInHierarchy; } }

        // Finds a message by name on the script's class or its base classes, private ones too.
        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal object Call(string name, object arg = null)
        {
            MethodInfo m = Find(GetType(), name);
            object[] args = m == null || m.GetParameters().Length == 0 ? null : new[] { arg };
            return m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// Only the by-name form is offered, and it returns nothing, where Unity also takes an
        /// IEnumerator and returns a Coroutine.
        /// </summary>
        public void StartCoroutine(string methodName) { StartCoroutine(methodName, null); }

        // Runs to the first yield at once; the frame loop resumes it.
        public void StartCoroutine(string methodName, object value)
        {
            Engine.Routine r = new Engine.Routine { owner = this, body = (IEnumerator)Call(methodName, value) };
            Engine.routines.Add(r);
            Engine.Advance(r);
        }

        internal override void OnActive(bool active)
        {
            if (!active)
            {
                Engine.routines.RemoveAll(r => r.owner == this);
                if (enabledCalled)
                {
                    enabledCalled = false;
                    Call("OnDisable");
                }
                return;
            }
            if (Engine.loading || gameObject.dying) return;
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (!enabledCalled && !gameObject.dying && gameObject.activeInHierarchy)
            {
                enabledCalled = true;
                Call("OnEnable");
            }
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.enabledCalled = copy.started = false;
            return copy;
        }
    }

    // The host's side of the engine: it presses keys and steps frames.
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        internal static bool loading;
        internal static int? sceneToLoad;
        internal static List<GameObject> destroying = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static void PressKey(KeyCode key) { pressed.Add(key); }
        internal static bool IsDown(KeyCode key) { return down.Contains(key); }

        internal static void Advance(Routine r)
        {
            r.frame = Time.frameCount;
            if (!r.body.MoveNext()) routines.Remove(r);
            else r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        static List<T> Live<T>()
        {
            return GameObject.all.Where(g => g.activeInHierarchy && !g.dying).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        // One frame: the scene load asked for since the last frame, Start, Update, coroutines,
        // animation events, then destroys.
        public static void Step()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
            Time.frameCount++;
            // Each frame lasts a fixed sixtieth of a second times timeScale, while Unity measures
            // the real time the frame took.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            if (sceneToLoad != null) LoadScene();
            List<MonoBehaviour> scripts = Live<MonoBehaviour>().Where(s => s.Live).ToList();
            foreach (MonoBehaviour s in scripts)
                if (!s.started && s.Live)
                {
                    s.started = true;
                    s.Call("Start");
                }
            foreach (MonoBehaviour s in scripts) if (s.Live) s.Call("Update");
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame < Time.frameCount && Time.time >= r.until) Advance(r);
            foreach (Animator a in Live<Animator>()) a.Tick();
            down.Clear();
            while (destroying.Count > 0)
            {
                GameObject g = destroying[0];
                destroying.RemoveAt(0);
                Kill(g);
            }
        }

        // Destroys every object not kept by DontDestroyOnLoad, then builds the scene; Awake and
        // OnEnable run once the builder has set every field.
        static void LoadScene()
        {
            int index = sceneToLoad.Value;
            sceneToLoad = null;
            foreach (GameObject g in GameObject.all.ToList())
                if (g.transform.parent == null && !g.kept) Kill(g);
            loading = true;
            try { SceneManager.builders[index](); }
            finally { loading = false; }
            foreach (GameObject g in GameObject.all.ToList()) if (g.activeInHierarchy) g.Notify(true);
        }

        /// <summary>
        /// Kill sends OnDisable but never OnDestroy, which Unity sends to each script of a
        /// destroyed object.
        /// </summary>
        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            List<GameObject> tree = go.Tree();
            foreach (GameObject g in tree) if (g.activeInHierarchy) g.Notify(false);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                GameObject.all.Remove(g);
            }
            go.transform.SetParent(null, false);
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
        public static int frameCount;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        // True in the frame after the host pressed the key.
        public static bool GetKeyDown(KeyCode key) { return Engine.IsDown(key); }
    }

    public class AsyncOperation { }

    public static class Application
    {
        // A folder on this machine, set by the host.
        public static string persistentDataPath;

        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }

        /// <summary>
        /// The load waits for the next frame, as with LoadLevel, and the returned operation has no
        /// progress or done state, unlike Unity's.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index)
        {
            SceneManager.LoadScene(index);
            return new AsyncOperation();
        }
    }

    // Kept in a file of the data folder once saved, so that a restart reads them back.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are kept, with no GetFloat, GetString or DeleteKey as in Unity, and nothing is
        /// written until Save, while Unity also saves on a normal quit.
        /// </summary>
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Resources
    {
        // The placeholder asset that ships at Resources/PATH beside the build, or null.
        public static Object Load(string path)
        {
            // Only .wav files are found, each loaded as an empty AudioClip named after the path,
            // while Unity loads any asset type built into Resources.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            return File.Exists(file) ? new AudioClip { name = Path.GetFileName(path) } : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        // From min up to, not with, max.
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 max { get { return center + size * 0.5f; } }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host's builder of each scene's objects, by index.
        public static Dictionary<int, Action> builders = new Dictionary<int, Action>();

        // Loads at the end of the frame.
        public static void LoadScene(int index) { Engine.sceneToLoad = index; }
    }
}
