// Stand-in for the parts of the Unity engine (namespace UnityEngine) that draw, animate, hit-test
// and sound: sprites are blank placeholders with a size, the animator plays named clips and sends
// their events, the camera maps one screen pixel to one world unit, the sound device only keeps its
// state and logs what plays, and Android, a device that is not here, says so when called.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Vector2 size;

        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
        }
    }

    public class Renderer : Component
    {
        // The sprite's size at the object's position.
        public Bounds bounds
        {
            get
            {
                Vector2 size = (this as SpriteRenderer)?.sprite?.size ?? new Vector2(0, 0);
                return new Bounds(transform.position, new Vector3(size.x, size.y, 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        AnimationClip clip;
        float elapsed;
        int sent;

        // Plays the clip of that name; an inactive animator plays nothing.
        public void SetTrigger(string name)
        {
            if (!gameObject.activeInHierarchy || runtimeAnimatorController == null) return;
            clip = runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == name);
            elapsed = 0;
            sent = 0;
        }

        // The playing clip, on the one layer there is.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }

        // Sends each event of the playing clip to the object's scripts once its time has passed.
        internal void Tick()
        {
            elapsed += Time.deltaTime;
            while (clip != null && sent < clip.events.Length && clip.events[sent].time <= elapsed)
                gameObject.SendMessage(clip.events[sent++].functionName);
        }

        internal override void OnActive(bool active)
        {
            if (!active) clip = null;
        }
    }

    public class Camera : Behaviour
    {
        // The camera whose object is tagged "MainCamera".
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size, offset;
    }

    public static class Physics2D
    {
        // The first active collider whose box holds the point.
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c =>
            {
                Vector3 p = c.transform.position;
                return Math.Abs(point.x - p.x - c.offset.x) <= c.size.x / 2 && Math.Abs(point.y - p.y - c.offset.y) <= c.size.y / 2;
            });
        }
    }

    public class AudioClip : Object { }

    // The sound device: keeps the state and logs each Play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, playOnAwake = true, isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[Audio] play " + clip?.name);
        }

        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class Texture2D : Object
    {
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { throw Absent(); }
        protected static Exception Absent() { return new NotSupportedException("Android is not here"); }
        public T Call<T>(string methodName, params object[] args) { throw Absent(); }
        public void Call(string methodName, params object[] args) { throw Absent(); }
        public T GetStatic<T>(string fieldName) { throw Absent(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw Absent(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
