// Stand-in for the Unity engine (UnityEngine, UnityEngine.Events, UnityEngine.UI): only the members that
// the scripts call, the lifecycle messages as Unity sends them, and the player loop (not Unity API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Firebase.RemoteConfig;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null and converts to false.
        static bool Alive(Object o) => o is Component c ? Alive(c.gameObject) : (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Results follow the order the objects were created in; Unity promises no order.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            GameObject.all.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
        /// <summary>
        /// Empty here, since this engine has no scene loads for an object to survive.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // The scripts destroy whole objects only; it happens at once, children too.
        public static void Destroy(Object obj)
        {
            // Unity destroys at the end of the frame and sends OnDestroy; here no OnDestroy is
            // sent, and passing a component instead of a GameObject throws an
            // InvalidCastException.
            var go = (GameObject)obj;
            go.SetActive(false);
            go.Forget();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> comps = new List<Component>();
        internal bool on;
        bool self = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
            Sync();
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            self = value;
            Sync();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!comps.Any(r.type.IsInstanceOfType))
                    AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            comps.Add(c);
            if (on)
                c.Wake();
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        // Sends Awake/OnEnable or OnDisable where the object's activity in the hierarchy changed.
        internal void Sync()
        {
            bool now = activeInHierarchy;
            if (now != on)
            {
                on = now;
                foreach (var c in comps.ToArray())
                {
                    if (on != now)
                        break;
                    if (now)
                        c.Wake();
                    else
                        c.Send("OnDisable");
                }
            }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Sync();
        }

        internal void Forget()
        {
            destroyed = true;
            all.Remove(this);
            foreach (var child in transform.children)
                child.gameObject.Forget();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awake, started;

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Wake()
        {
            if (!awake)
            {
                awake = true;
                Send("Awake");
            }
            if (gameObject.on)
                Send("OnEnable");
        }

        // Messages are found by name, private ones too; the most derived declaration wins.
        internal void Send(string message)
        {
            for (var t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m != null)
                {
                    // An exception from a message reaches the caller and stops the frame; Unity
                    // logs it and goes on with the other scripts.
                    m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            gameObject.Sync();
        }
    }

    public class MonoBehaviour : Component
    {
        // Game time: a timeScale of 0 holds it.
        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((PlayerLoop.time + time, this, methodName));
    }

    /// <summary>
    /// Not Unity API: the engine's main loop. Each frame runs pending Starts, Updates, due Invokes and
    /// the callbacks that the SDK stand-ins posted before the frame began.
    /// </summary>
    public static class PlayerLoop
    {
        public const float FrameTime = 0.05f;
        internal static double time;
        internal static List<(double due, MonoBehaviour target, string method)> invokes = new List<(double, MonoBehaviour, string)>();
        static List<Action> posted = new List<Action>();

        public static void Post(Action callback)
        {
            lock (posted)
                posted.Add(callback);
        }

        // Runs frames for the given span of frame time; game time advances by it times timeScale.
        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Ceiling(seconds / FrameTime - 0.001); frame++)
            {
                List<Action> queued;
                lock (posted)
                {
                    queued = posted.ToList();
                    posted.Clear();
                }
                time += FrameTime * Time.timeScale;
                Each(c =>
                {
                    if (!c.started)
                    {
                        c.started = true;
                        c.Send("Start");
                    }
                });
                Each(c =>
                {
                    if (c.started)
                        c.Send("Update");
                });
                foreach (var i in invokes.Where(i => i.due <= time + 0.0001).OrderBy(i => i.due).ToList())
                {
                    invokes.Remove(i);
                    if (i.target)
                        i.target.Send(i.method);
                }
                queued.ForEach(callback => callback());
            }
        }

        /// <summary>
        /// There is no enabled flag, so every component of an active object gets Start and Update,
        /// unlike Unity, where a script can be switched off by itself.
        /// </summary>
        static void Each(Action<Component> message)
        {
            foreach (var g in GameObject.all.ToArray())
                foreach (var c in g.comps.ToArray())
                    if (g.on)
                        message(c);
        }

        // A new start of the engine for tests: objects, time, queued work and the SDKs' state go;
        // PlayerPrefs stay, as they do on disk.
        public static void Reset()
        {
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToArray())
                Object.Destroy(g);
            invokes.Clear();
            lock (posted)
                posted.Clear();
            time = 0;
            Time.timeScale = 1;
            AudioListener.pause = false;
            MaxSdkAndroid.Reset();
            FirebaseRemoteConfig.Reset();
        }
    }

    /// <summary>Kept in the file named by PLAYERPREFS_FILE (default playerprefs.txt in the working directory).</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are kept, unlike Unity, which also stores floats and strings. The file is read
        /// once, on first use.
        /// </summary>
        static Dictionary<string, int> prefs;
        static string FileName => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
        static Dictionary<string, int> Prefs => prefs ??= System.IO.File.Exists(FileName)
            ? System.IO.File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        /// <summary>
        /// The whole file is rewritten on every change; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Save() => System.IO.File.WriteAllLines(FileName, prefs.Select(p => p.Key + "=" + p.Value));

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Unity returns the version from the player settings. Here it is the entry assembly's
        /// version to three parts, or null when there is none.
        /// </summary>
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);
        // Setting NETWORK_REACHABILITY, read when used.
        public static NetworkReachability internetReachability =>
            Enum.Parse<NetworkReachability>(Environment.GetEnvironmentVariable("NETWORK_REACHABILITY") ?? "ReachableViaLocalAreaNetwork");
        // No browser here: the address is logged.
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Sprite : Object { }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }

    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (var call in calls.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
