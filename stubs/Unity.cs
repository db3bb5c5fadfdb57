// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): only the members that the
// game's scripts call. A host (example/ or the tests) runs it one frame at a time through Engine; there
// is no renderer, physics or animation, and the host delivers collisions itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(Object target, float due)> later = new List<(Object, float)>();

        public static void Press(KeyCode key) => Input.down = key;

        public static void Run(float seconds, float length = 1 / 30f)
        {
            for (float t = 0; t < seconds; t += length) Frame(length);
        }

        public static void Frame(float length = 1 / 30f)
        {
            SceneManager.Load();
            Time.deltaTime = length * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b.started && b.Live))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in behaviours.Where(b => b.Live)) b.Call("Update");
            foreach (var r in routines.ToList()) r.Step();
            foreach (var d in later.Where(d => d.due <= Time.time).ToList())
            {
                later.Remove(d);
                Object.Destroy(d.target);
            }
            Input.down = null;
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        internal virtual void Remove() => destroyed = true;

        /// <summary>
        /// With no delay, the object goes at once here; Unity destroys it only after the current
        /// Update loop, so the caller's remaining code still sees it.
        /// </summary>
        public static void Destroy(Object target, float delay = 0)
        {
            if (delay > 0) Engine.later.Add((target, Time.time + delay));
            else target?.Remove();
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null);

        /// <summary>
        /// The rotation argument is ignored here.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Copy(original, null, position);

        // Copies a GameObject with its children and public fields; references into the original's own
        // hierarchy point at the copy's counterparts. The copy wakes once it is whole.
        static T Copy<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Only public instance fields are copied, and lists and arrays are shared by
                    // reference; Unity's Instantiate also copies private SerializeField fields and
                    // gives the copy its own serialized lists.
                    var value = f.GetValue(pair.Key);
                    f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                }
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            copy.SetActive(source.activeSelf);
            return (T)(Object)copy;
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in source.transform.children)
            {
                var childCopy = Clone(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = Attach(new T());
            Wake();
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() where T : Component =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// No OnEnable or OnDisable is sent here, whereas Unity sends one on each change of the
        /// active state.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        /// <summary>
        /// A method that no behaviour has is skipped silently here; Unity's default SendMessage
        /// logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (activeInHierarchy)
                foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
        }

        // Awake, once, for each behaviour of this hierarchy that is active.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (var child in transform.children.ToList()) child.gameObject.Wake();
        }

        internal override void Remove()
        {
            if (destroyed) return;
            destroyed = true;
            foreach (var child in transform.children.ToList()) child.gameObject.Remove();
            transform.SetParent(null);
            foreach (var c in components) c.destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();

        internal override void Remove()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored, and position is a plain field here, so a child does not
        /// move with its parent as it would in Unity.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            gameObject.Wake();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal bool Live => this && gameObject.activeInHierarchy;

        internal object Call(string method, object value = null) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, value == null ? null : new[] { value }, null);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            Engine.routines.Add(c);
            c.Next();
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var c = StartCoroutine((IEnumerator)Call(methodName));
            c.name = methodName;
            return c;
        }

        // As in the engine, only a coroutine started by its name stops by its name.
        public void StopCoroutine(string methodName) =>
            Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string name;
        float wait;

        internal void Step()
        {
            if (!owner.Live) Engine.routines.Remove(this);
            else if ((wait -= Time.deltaTime) <= 0) Next();
        }

        internal void Next()
        {
            if (routine.MoveNext()) wait = (routine.Current as WaitForSeconds)?.seconds ?? 0;
            else Engine.routines.Remove(this);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, time;
    }

    public enum KeyCode { Space }

    public static class Input
    {
        internal static KeyCode? down;
        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Unity reports the real screen size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    // Kept in PlayerPrefs.txt in the working folder, so that the next start sees them.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;
        static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        /// <summary>
        /// Every SetInt or DeleteAll rewrites the whole file here; Unity keeps changes in memory
        /// until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    // The game's art is missing: every resource is a blank placeholder named after its path.
    public static class Resources
    {
        /// <summary>
        /// Never null here, even for a path with no asset, where Unity's Resources.Load returns
        /// null.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new() => new T { name = path };
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whereas Unity reports the platform it is running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host registers how each scene is built.
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string next;

        public static void LoadScene(string sceneName) => next = sceneName;

        // At the start of the next frame: every object goes and the scene is built again.
        internal static void Load()
        {
            if (next == null) return;
            var scene = next;
            next = null;
            foreach (var g in Engine.objects.ToList()) Object.Destroy(g);
            builders[scene]();
        }
    }
}
