// Stand-in for the Unity engine (UnityEngine): it draws nothing. Its objects hold their state, the
// engine's messages (Awake, Start, Update, OnApplicationQuit, OnDestroy) are called by name, and
// Engine runs the frame loop with its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(routine); }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            activeSelf = true;
            transform = (Transform) AddComponent(typeof(Transform));
        }

        public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component) Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour)
                Engine.Added((MonoBehaviour) c);
            return c;
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
        internal IEnumerable<Component> Components { get { return components; } }

        /// <summary>
        /// Only the flag changes here. Unlike Unity, no OnEnable or OnDisable is sent, and the
        /// children of an inactive object still get Start and Update, because Step checks
        /// activeSelf alone.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>Calls the method of that name, without arguments, on each component that has one.</summary>
        public void SendMessage(string methodName)
        {
            // A method name with no receiver does nothing here, while Unity's SendMessage logs an
            // error by default.
            foreach (var c in components.ToArray())
                Engine.Send(c, methodName);
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // The local position is kept, so the world position moves with the new parent;
                // Unity's parent setter keeps the world position.
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Parent offsets are simply added, ignoring rotation and scale, which Unity's position
            // takes into account.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value + _parent.position * -1f; }
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = gameObject.Components.OfType<T>().ToList();
            // Children of inactive objects are included, while Unity's GetComponentsInChildren
            // skips inactive objects by default.
            foreach (var child in children)
                list.AddRange(child.GetComponentsInChildren<T>());
            return list.ToArray();
        }
    }

    /// <summary>The frame loop: what a Unity player does with its scene.</summary>
    public static class Engine
    {
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static List<MonoBehaviour> loading;
        static List<Stack<IEnumerator>> coroutines = new List<Stack<IEnumerator>>();
        static Dictionary<WaitForSeconds, Stopwatch> waits = new Dictionary<WaitForSeconds, Stopwatch>();
        internal static bool quitting;

        /// <summary>Builds a scene: Awake runs for its objects once all of them are built.</summary>
        public static void LoadScene(Action build)
        {
            loading = new List<MonoBehaviour>();
            build();
            var awake = loading;
            loading = null;
            foreach (var b in awake)
                Send(b, "Awake");
        }

        /// <summary>
        /// Awake is sent even when the object is inactive, both here and when a scene load
        /// finishes, while Unity holds Awake back until the object is first active.
        /// </summary>
        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (loading != null)
                loading.Add(b);
            else
                Send(b, "Awake");
        }

        /// <summary>One frame: Start for new behaviours, Update for each, then one step of each coroutine.</summary>
        public static void Step()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !b.enabled || !b.gameObject.activeSelf || !started.Add(b))
                    continue;
                Send(b, "Start");
            }
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.enabled && b.gameObject.activeSelf && started.Contains(b))
                    Send(b, "Update");
            }
            foreach (var co in coroutines.ToArray())
                MoveNext(co);
            Time.Frame();
        }

        /// <summary>Runs frames until Application.Quit, then sends OnApplicationQuit.</summary>
        public static void Run()
        {
            while (!quitting)
            {
                Step();
                System.Threading.Thread.Sleep(16);
            }
            foreach (var b in behaviours.ToArray())
                Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys the scene and forgets all engine state, as a fresh start would.</summary>
        public static void Reset()
        {
            foreach (var b in behaviours.ToArray())
            {
                Send(b, "OnDestroy");
                b.destroyed = true;
                b.gameObject.destroyed = true;
            }
            behaviours.Clear();
            started.Clear();
            coroutines.Clear();
            waits.Clear();
            quitting = false;
            PlayerPrefs.Reload();
            Application.platform = RuntimePlatform.WindowsPlayer;
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            var co = new Stack<IEnumerator>();
            co.Push(routine);
            coroutines.Add(co);
            MoveNext(co);
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            coroutines.RemoveAll(co => co.Contains(routine));
        }

        static void MoveNext(Stack<IEnumerator> co)
        {
            if (co.Count == 0 || !coroutines.Contains(co))
                return;
            var top = co.Peek();
            var wait = top.Current as WaitForSeconds;
            if (wait != null)
            {
                Stopwatch watch;
                if (!waits.TryGetValue(wait, out watch))
                    waits[wait] = watch = Stopwatch.StartNew();
                if (watch.Elapsed.TotalSeconds < wait.seconds)
                    return;
                waits.Remove(wait);
            }
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                // As in the engine: a coroutine that throws is logged and stops; the rest go on.
                Debug.LogError(e);
                coroutines.Remove(co);
                return;
            }
            if (!more)
            {
                co.Pop();
                if (co.Count == 0)
                    coroutines.Remove(co);
                else
                    MoveNext(co);
                return;
            }
            var nested = top.Current as IEnumerator;
            if (nested != null)
            {
                co.Push(nested);
                MoveNext(co);
            }
        }

        internal static void Send(Component c, string methodName)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null)
                    continue;
                object result;
                try
                {
                    result = m.Invoke(c, null);
                }
                catch (TargetInvocationException e)
                {
                    // As in the engine: the script's exception is logged and the frame goes on.
                    Debug.LogError(e.InnerException);
                    return;
                }
                if (result is IEnumerator)
                    StartCoroutine((IEnumerator) result);
                return;
            }
        }
    }

    public static class Time
    {
        static Stopwatch watch = Stopwatch.StartNew();

        /// <summary>Real seconds between the last two frames.</summary>
        public static float unscaledDeltaTime { get; private set; }

        internal static void Frame()
        {
            unscaledDeltaTime = (float) watch.Elapsed.TotalSeconds;
            watch.Restart();
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static bool isPlaying { get { return true; } }

        /// <summary>The program's data folder: Data beside the program.</summary>
        public static string dataPath
        {
            // A Unity Windows player uses a folder named after the executable with _Data; here the
            // folder is Data beside the assembly.
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Application).Assembly.CodeBase).LocalPath), "Data"); }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                Debug.LogWarning("No program opens " + url + ": " + e.Message);
            }
        }

        public static void Quit() { Engine.quitting = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            t = t < 0 ? 0 : t > 1 ? 1 : t;
            return a + (b - a) * t;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class Texture2D : Object
    {
    }

    /// <summary>Files under Data/Resources, found by their path without extension.</summary>
    public static class Resources
    {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga" };

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(Root, path);
            var folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
                return null;
            return Directory.GetFiles(folder)
                .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
                .Select(Make<T>).FirstOrDefault(a => a != null);
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var full = Path.Combine(Root, folder);
            if (!Directory.Exists(full))
                return new T[0];
            return Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal)
                .Select(Make<T>).Where(a => a != null).ToArray();
        }

        static T Make<T>(string file) where T : Object
        {
            var name = Path.GetFileNameWithoutExtension(file);
            if (typeof(T) == typeof(TextAsset))
                return new TextAsset { name = name, bytes = File.ReadAllBytes(file) } as T;
            // Only the name is kept and no pixels are read, while Unity loads the image itself.
            if (typeof(T) == typeof(Texture2D) && imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                return new Texture2D { name = name } as T;
            return null;
        }
    }

    /// <summary>Kept in a file in the user's folder, written at each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            // On Windows, Unity keeps PlayerPrefs in the registry and writes them on quit or on
            // Save; here they go to a tab-separated text file under the user's application data.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var parts = line.Split('\t');
                            values[parts[0]] = parts[1];
                        }
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            // Here an int is read by parsing the stored string, while Unity keeps ints and strings
            // apart, so a key set with SetString gives the default from GetInt.
            return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class ExecuteInEditMode : Attribute { }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
}
