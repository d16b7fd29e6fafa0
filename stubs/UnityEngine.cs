// Stand-in for the Unity engine (UnityEngine), not Unity itself: only the members the game's scripts call,
// and Engine, through which the host (example/) registers scenes and assets and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static List<GameObject> all = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static float time;
        static bool inFrame;
        static string pending;

        public static List<GameObject> Active() => all.Where(g => g.active).ToList();
        internal static IEnumerable<T> Live<T>() => Active().SelectMany(g => g.components).OfType<T>();

        public static GameObject Asset(GameObject g)
        {
            Object.Destroy(g);
            return g;
        }

        public static void Frame(float deltaTime, Action input = null)
        {
            time += Time.deltaTime = deltaTime;
            inFrame = true;
            input?.Invoke();
            var live = Live<MonoBehaviour>().ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in live.Where(b => b.gameObject.active && all.Contains(b.gameObject)))
                Call(b, "Update");
            foreach (var r in routines.Where(r => r.at < time).ToList())
            {
                routines.Remove(r);
                if (all.Contains(r.owner.gameObject))
                    Run(r.owner, r.routine);
            }
            foreach (var i in invokes.Where(i => i.at < time).ToList())
            {
                invokes.Remove(i);
                if (all.Contains(i.owner.gameObject))
                    Call(i.owner, i.method);
            }
            inFrame = Input.down = Input.up = false;
            if (pending != null)
                Load(pending);
        }

        internal static void LoadScene(string name)
        {
            if (inFrame)
                pending = name;
            else
                Load(name);
        }

        static void Load(string name)
        {
            pending = null;
            all.RemoveAll(g => !g.kept);
            int from = all.Count;
            scenes[name]();
            Wake(all.Skip(from).ToList());
        }

        static void Wake(List<GameObject> objects)
        {
            // Awake runs here for every component of a loaded or copied object, inactive ones
            // included, while Unity waits until an object first becomes active.
            foreach (var c in objects.SelectMany(g => g.components).ToList())
                Call(c, "Awake");
        }

        internal static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, time + delay));

        internal static Object Copy(Object original)
        {
            var root = original as GameObject ?? ((Component)original).gameObject;
            var objects = root.Tree(false).ToList();
            var map = new Dictionary<Object, Object>();
            foreach (var o in objects.Cast<Object>().Concat(objects.SelectMany(g => g.components)))
                map[o] = o.Clone();
            foreach (var o in map.Values)
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(o);
                        if (v is Object r && map.ContainsKey(r))
                            f.SetValue(o, map[r]);
                        else if (v is Events.UnityEvent)
                            f.SetValue(o, new Events.UnityEvent());
                        else if (v is IList list && !(v is Array))
                        {
                            var copy = (IList)Activator.CreateInstance(v.GetType());
                            foreach (var e in list)
                                copy.Add(e is Object x && map.ContainsKey(x) ? map[x] : e);
                            f.SetValue(o, copy);
                        }
                    }
            var clone = (GameObject)map[root];
            clone.name += "(Clone)";
            clone.transform.parent = null;
            clone.transform.localPosition = root.transform.position;
            var copies = objects.Select(g => (GameObject)map[g]).ToList();
            all.AddRange(copies);
            Wake(copies);
            return map[original];
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        internal Object Clone() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Copy(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            (copy as GameObject).transform.position = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Removal is immediate and works only on GameObjects (a Component argument fails the
            // cast), and no OnDestroy runs. Unity defers destruction until after the current
            // update and can destroy a single component.
            foreach (var g in ((GameObject)obj).Tree(false))
                Engine.all.Remove(g);
        }

        /// <summary>
        /// Takes only a GameObject, while Unity also accepts a component and keeps its object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;

        public static T FindObjectOfType<T>() => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        internal bool keep;
        internal List<Component> components = new List<Component>();

        /// <summary>
        /// Every object starts with a RectTransform here, where Unity gives a plain Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Add(typeof(RectTransform));
            foreach (var t in components)
                Add(t);
            Engine.all.Add(this);
        }

        internal bool active => activeSelf && (transform.parent == null || transform.parent.gameObject.active);
        internal bool kept => keep || transform.parent != null && transform.parent.gameObject.kept;

        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            if (activeOnly && !activeSelf)
                yield break;
            yield return this;
            foreach (var child in transform.children)
                foreach (var g in child.gameObject.Tree(activeOnly))
                    yield return g;
        }

        Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// No Awake is called on the added component, whereas Unity calls it at once on an active
        /// object.
        /// </summary>
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree(true).SelectMany(g => g.components).OfType<T>().ToArray();
        /// <summary>
        /// Only sets the flag. No OnEnable or OnDisable is sent, as Unity would send.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A method that no component has is silently skipped. Unity by default logs an error when
        /// nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList())
                Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public class Transform : Component
    {
        public Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // World position is the sum of local offsets. Parent scale and rotation, which Unity
            // applies, are ignored.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            var keep = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = keep;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            // Same as localPosition here, while Unity measures it from the anchors using the
            // pivot.
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Material : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true forever after Play. In Unity it turns false when the clip ends or
        /// is stopped.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Animator : Component
    {
        List<string> set = new List<string>();

        public void SetTrigger(string name) => SetBool(name, true);
        public bool GetBool(string name) => set.Contains(name);

        public void SetBool(string name, bool value)
        {
            set.Remove(name);
            if (value)
                set.Add(name);
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Collider2D : Component
    {
        public Vector2 size;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point) => Engine.Live<Collider2D>()
            .Where(c => Math.Abs(point.x - c.transform.position.x) <= c.size.x / 2 && Math.Abs(point.y - c.transform.position.y) <= c.size.y / 2).ToArray();
    }

    public class Camera
    {
        public static Camera main = new Camera();
        /// <summary>
        /// Returns its argument unchanged, unlike Unity, which maps screen pixels through the
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool down, up;
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButtonUp(int button) => up;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is set by Engine.Frame and is not scaled by timeScale, which Unity applies.
        /// </summary>
        public static float deltaTime, timeScale = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size, while Unity reports the real window size.
        /// </summary>
        public const int width = 1280, height = 720;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs are kept in memory only and are lost when the process ends, unlike Unity, which
        /// writes them to persistent storage.
        /// </summary>
        static Dictionary<string, object> prefs = new Dictionary<string, object>();

        static T Get<T>(string key, T value) => prefs.TryGetValue(key, out var v) ? (T)v : value;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.assets.GetValueOrDefault(path);
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static void UnloadUnusedAssets() { }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-4f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            return d.magnitude <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / d.magnitude);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(params float[] values) => values.Min();
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }
}
