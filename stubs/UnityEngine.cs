// Stand-in for the part of the Unity engine that the game's scripts call; it is not Unity.
// Objects live in memory, and the host (example/) registers the scenes and prefabs and runs the
// frames with Engine.Step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        private static int count;
        internal readonly int id = ++count;
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // As in Unity, the object goes at the end of the running frame.
        public static void Destroy(Object obj)
        {
            // Outside a step the object is removed at once, whereas Unity always waits until the
            // current frame's update loop is over.
            if (Engine.stepping) Engine.doomed.Add(obj);
            else if (obj is GameObject go) go.Kill();
            else if (obj is Component c) c.Kill();
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            ((obj as GameObject) ?? ((Component)obj).gameObject).keep = true;
        }

        // Clones the original with its components and children; references inside the clone
        // point at the cloned objects.
        public static GameObject Instantiate(GameObject original, Transform parent = null, bool worldPositionStays = true)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.Clone(map);
            clone.transform.SetParent(parent, worldPositionStays);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy)) f.SetValue(c, copy);
                    }
                }
            }
            // Awake reaches each cloned MonoBehaviour even on an inactive object, and OnEnable is
            // never sent; Unity wakes only objects active in the hierarchy and enables them.
            foreach (Component c in map.Values.OfType<MonoBehaviour>()) Engine.Send(c, "Awake");
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here, while Unity sends OnEnable or OnDisable when the active
            // state flips.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Adds the components that the type requires first, as Unity does.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) is null) AddComponent(r.type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Awake is sent even when this object is inactive, where Unity waits until the object
            // becomes active.
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A message that no component has is ignored here, where Unity's default options log
            // an error when nothing receives it.
            foreach (MonoBehaviour c in components.OfType<MonoBehaviour>().ToList()) Engine.Send(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal void Kill()
        {
            if (destroyed) return;
            foreach (Component c in components.ToList()) c.Kill();
            foreach (Transform child in transform.children.ToList()) child.gameObject.Kill();
            destroyed = true;
            transform.SetParent(null, false);
            Engine.objects.Remove(this);
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { tag = tag, active = active };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            ((RectTransform)clone.transform).rect = ((RectTransform)transform).rect;
            foreach (Component c in components.Skip(1))
            {
                Component copy = c.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        internal Component Copy()
        {
            // Every field is copied shallowly, private and unserialized ones too, so a list or
            // array stays shared with the original; Unity copies only serialized fields and gives
            // the clone its own collections.
            var copy = (Component)MemberwiseClone();
            copy.started = false;
            return copy;
        }

        internal void Kill()
        {
            if (destroyed) return;
            // Only OnDestroy is sent, where Unity first sends OnDisable to an enabled behaviour on
            // an active object.
            if (this is MonoBehaviour) Engine.Send(this, "OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 lossyScale
        {
            get { return parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        // No rotation: a child sits at its parent's position plus its local position scaled.
        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                if (parent is null) { localPosition = value; return; }
                Vector3 s = parent.lossyScale, d = value - parent.position;
                localPosition = new Vector3(s.x == 0 ? d.x : d.x / s.x, s.y == 0 ? d.y : d.y / s.y, s.z == 0 ? d.z : d.z / s.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (!(parentTransform is null)) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (!(newParent is null)) newParent.children.Add(this);
            // Only the world position is kept, while Unity also adjusts the local scale so the
            // world scale stays the same.
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    // What the host calls: the scenes and prefabs it registers, and the frame step.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<Object> doomed = new List<Object>();
        private static string pendingScene;
        internal static bool stepping;

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => o.transform.parent is null).ToList(); }
        }

        // A prefab and its children leave the scene: only their clones take part in it.
        public static void AddPrefab(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
            Store(prefab);
        }

        private static void Store(GameObject asset)
        {
            objects.Remove(asset);
            foreach (Transform child in asset.transform.children) Store(child.gameObject);
        }

        internal static GameObject Prefab(string path)
        {
            prefabs.TryGetValue(path, out GameObject prefab);
            return prefab;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = Time.fixedDeltaTime = deltaTime;
            stepping = true;
            foreach (MonoBehaviour c in Running())
            {
                if (!c.started && Runs(c))
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            // FixedUpdate runs exactly once per step with fixedDeltaTime equal to deltaTime, and
            // Step sends no LateUpdate; Unity runs FixedUpdate on its own fixed timestep, zero or
            // more times a frame, and sends LateUpdate after Update.
            Broadcast("FixedUpdate");
            Triggers();
            Broadcast("Update");
            Input.EndFrame();
            stepping = false;
            foreach (Object o in doomed.ToList()) Object.Destroy(o);
            doomed.Clear();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // To every running component, as Unity sends FixedUpdate, Update or OnApplicationPause.
        public static void Broadcast(string message, object value = null)
        {
            foreach (MonoBehaviour c in Running())
            {
                if (c.started && Runs(c)) Send(c, message, value);
            }
        }

        private static List<MonoBehaviour> Running()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool Runs(MonoBehaviour c)
        {
            return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy
                && (Application.isPlaying || c.GetType().IsDefined(typeof(ExecuteInEditMode), true));
        }

        // Loads the scene at the end of the running frame, as Unity does.
        internal static void LoadScene(string name)
        {
            if (stepping)
            {
                pendingScene = name;
                return;
            }
            pendingScene = null;
            foreach (GameObject o in objects.Where(o => o.transform.parent is null && !o.keep).ToList()) o.Kill();
            // A scene name that was never registered throws here, where Unity logs an error and
            // keeps the current scene.
            scenes[name]();
        }

        // Finds a message method by name, private ones and those of base classes included.
        internal static void Send(object target, string method, object value = null)
        {
            if (target is Component c && c.destroyed) return;
            if (!methods.TryGetValue((target.GetType(), method), out MethodInfo m))
            {
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                }
                methods[(target.GetType(), method)] = m;
            }
            if (m == null) return;
            ParameterInfo[] p = m.GetParameters();
            // A string value is converted to the parameter's type, so "3" becomes the int 3 for an
            // int parameter; Unity's SendMessage passes the value as it is.
            object[] args = p.Length == 0 ? null : new[] { value is string s && p[0].ParameterType != typeof(string) ? Convert.ChangeType(s, p[0].ParameterType) : value };
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception in a message escapes Step with its own stack trace, whereas Unity
                // logs it and goes on with the other components.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // A pair of active boxes touches when one is a trigger and one has a Rigidbody2D.
        private static void Triggers()
        {
            List<BoxCollider2D> boxes = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<BoxCollider2D>()).Where(b => b.enabled).ToList();
            HashSet<BoxCollider2D> bodies = boxes.Where(b => b.GetComponent<Rigidbody2D>() != null).ToHashSet();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies.Contains(a) || bodies.Contains(b)) && a.Overlaps(b))
                    {
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }
            foreach (var p in now.Except(touching)) Touch(p, "OnTriggerEnter2D");
            foreach (var p in touching.Except(now).Where(p => !p.Item1.destroyed && !p.Item2.destroyed)) Touch(p, "OnTriggerExit2D");
            touching = now;
        }

        private static void Touch((BoxCollider2D, BoxCollider2D) pair, string message)
        {
            pair.Item1.gameObject.SendMessage(message, pair.Item2);
            pair.Item2.gameObject.SendMessage(message, pair.Item1);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
    }

    public static class Input
    {
        private static bool down, up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            // The button index is ignored, so every button reads as the press that Press set for
            // this step.
            return down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up;
        }

        public static void Press(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            down = true;
        }

        public static void Release()
        {
            up = true;
        }

        internal static void EndFrame()
        {
            down = up = false;
        }
    }

    public class Camera
    {
        public static Camera main = new Camera();

        // Screen and world units are one here.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result never reaches max, whereas Unity's float Range can return max itself.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static bool isPlaying = true;
        public static bool isMobilePlatform;
    }

    public static class Resources
    {
        private static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Prefabs come from the host; art and audio are blank placeholders; a ScriptableObject is
        // made with its file name as name.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Engine.Prefab(path) as T;
            string key = typeof(T).Name + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                // Any path yields an asset here, so a misspelt sprite or clip name gives a blank
                // object instead of the null that Unity returns.
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                loaded[key] = asset;
                Engine.Send(asset, "OnEnable");
            }
            return (T)asset;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Sprite : Object
    {
    }

    // A blank clip of one second.
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    // The speaker: prints what plays.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, even for a clip that does not loop, where Unity
            // clears it when the clip ends.
            isPlaying = true;
            Console.WriteLine("[sound] " + clip.name + (loop ? " (loop)" : string.Empty));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[sound] " + oneShot.name);
        }

        public void Stop()
        {
            if (isPlaying) Console.WriteLine("[sound] stop " + clip.name);
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
            return Math.Abs(a.x - b.x) * 2 < Math.Abs(size.x * sa.x) + Math.Abs(other.size.x * sb.x)
                && Math.Abs(a.y - b.y) * 2 < Math.Abs(size.y * sa.y) + Math.Abs(other.size.y * sb.y);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            // Only x and y are printed, with at most one decimal, so (1.5, 2, 3) prints as "(1.5,
            // 2)"; Unity prints z as well.
            return "(" + x.ToString("0.#") + ", " + y.ToString("0.#") + ")";
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color LerpUnclamped(Color x, Color y, float t)
        {
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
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

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public class ExecuteInEditMode : Attribute { }

    public class SerializeField : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName, fileName;
        public int order;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public static class PlayerPrefs
    {
        // Where Save writes the keys; the next run reads them back from there.
        public static string path = "PlayerPrefs.txt";
        private static Dictionary<string, string> keys;

        private static Dictionary<string, string> Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(l => l[0], l => l[1]) : new Dictionary<string, string>();
                }
                return keys;
            }
        }

        public static void SetInt(string key, int value)
        {
            Keys[key] = value.ToString();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Keys.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Keys[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Keys.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void DeleteAll()
        {
            Keys.Clear();
            File.Delete(path);
        }

        public static void Save()
        {
            // Keys reach the file only through Save, whereas Unity also writes them when the
            // application quits.
            File.WriteAllLines(path, Keys.Select(k => k.Key + "\t" + k.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call)
        {
            listeners += call;
        }

        public void Invoke()
        {
            if (listeners != null) listeners();
        }
    }
}
