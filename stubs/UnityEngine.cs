// A plain stand-in for the Unity engine, which does not run here: only the members that the game's
// scripts call, plus the host's seam (Engine) that the example and the tests drive. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything in the scene; a destroyed Object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static Object Instantiate(Object original)
        {
            if (original is Component c)
            {
                GameObject copy = (GameObject)Instantiate(c.gameObject);
                return copy.comps[c.gameObject.comps.IndexOf(c)];
            }
            GameObject g = ((GameObject)original).Clone();
            g.name += "(Clone)";
            GameObject.roots.Add(g);
            GameObject.Enable(g);
            return g;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>
        /// Destruction is immediate here: the object compares equal to null and leaves the scene at
        /// once, while Unity's Destroy waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.comps.Remove(c);
                return;
            }
            GameObject g = (GameObject)obj;
            if (g.activeInHierarchy)
                GameObject.Broadcast(g, "OnDisable");
            foreach (GameObject x in GameObject.Tree(g, false))
            {
                x.destroyed = true;
                x.comps.ForEach(k => k.destroyed = true);
                x.comps.OfType<MonoBehaviour>().Where(m => m.awoken).ToList().ForEach(m => m.Call("OnDestroy"));
            }
            Transform p = g.transform.parentT;
            if (p is null)
                GameObject.roots.Remove(g);
            else
                p.children.Remove(g.transform);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.roots.ToList().SelectMany(r => GameObject.Tree(r, true)).SelectMany(g => g.comps).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal List<Component> comps = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) : this(name, true)
        {
        }
        private GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, even outside a canvas, while Unity gives
            // plain objects a Transform.
            transform = new RectTransform { gameObject = this };
            comps.Add(transform);
            if (inScene)
                roots.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parentT is null ? roots.Contains(this) : transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            if (!value && activeInHierarchy)
                Broadcast(this, "OnDisable");
            activeSelf = value;
            if (value && activeInHierarchy)
                Enable(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            comps.Add(c);
            if (c is MonoBehaviour m)
            {
                MonoBehaviour.all.Add(m);
                if (activeInHierarchy)
                    m.Wake();
            }
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A method name that no script defines is ignored here, while Unity's default SendMessage
        /// option logs a no-receiver error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>().ToList())
                m.Call(methodName, value);
        }

        /// <summary>
        /// Compares whole names only, while Unity's GameObject.Find also reads '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => roots.ToList().SelectMany(r => Tree(r, true)).FirstOrDefault(g => g.name == name);

        // The object and its children; with activeOnly, inactive ones and theirs are left out.
        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeSelf)
                return Enumerable.Empty<GameObject>();
            return new[] { g }.Concat(g.transform.children.ToList().SelectMany(t => Tree(t.gameObject, activeOnly)));
        }
        internal static List<MonoBehaviour> Scripts(GameObject g) => Tree(g, true).SelectMany(x => x.comps).OfType<MonoBehaviour>().ToList();
        internal static void Broadcast(GameObject g, string method) => Scripts(g).ForEach(m => m.Call(method));
        internal static void Enable(GameObject g) => Scripts(g).ForEach(m => m.Wake());

        // A copy out of the scene: same components with the same field values, and copies of the children.
        internal GameObject Clone()
        {
            GameObject g = new GameObject(name, false) { activeSelf = activeSelf };
            g.transform.localPosition = transform.localPosition;
            // Field values are copied as they are, so a reference to the original's own child or
            // component still points at the original; Unity's Instantiate points such references
            // at the copies.
            foreach (Component c in comps.Skip(1))
            {
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(k, f.GetValue(c));
                k.gameObject = g;
                g.comps.Add(k);
                if (k is MonoBehaviour m)
                    MonoBehaviour.all.Add(m);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone().transform.SetParent(g.transform, false);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// A script: the engine calls its Awake, OnEnable, Start, Update, OnDisable and OnDestroy by name.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal static List<MonoBehaviour> all = new List<MonoBehaviour>();

        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
        }
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Transform parent => parentT;
        public Vector3 position
        {
            // Sums local positions up the parent chain and ignores parents' rotation and scale,
            // which Unity applies.
            get => (parentT is null ? default : parentT.position) + localPosition;
            set => localPosition = value - (parentT is null ? default : parentT.position);
        }

        /// <summary>
        /// A null parent throws here when parent.children is read, while Unity's SetParent(null)
        /// moves the object to the scene root.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentT is null)
                GameObject.roots.Remove(gameObject);
            else
                parentT.children.Remove(this);
            parentT = parent;
            parent.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here this equals the local x and y, while Unity measures anchoredPosition from the
        /// anchors and pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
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
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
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
        public static Color white => new Color(1, 1, 1, 1);
    }

    public class Sprite : Object
    {
    }
    public class AudioClip : Object
    {
    }
    public class Canvas : Component
    {
    }
    public class CanvasGroup : Component
    {
    }
    public class Collider : Component
    {
    }

    public class Animator : Component
    {
        public string stateName;//the state last played
        public void Play(string stateName) => this.stateName = stateName;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        // No sound device here: the clip set is the sound played.
        public void PlayDelayed(float delay)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            assets.TryGetValue(path, out Object asset);
            if (asset is GameObject g && typeof(T) != typeof(GameObject) && typeof(T) != typeof(Object))
                return g.GetComponent<T>();
            // Unity's Resources.Load returns null for a missing asset.
            if (asset is null && typeof(T) == typeof(Sprite))
                return new Sprite { name = path } as T;//missing art: a blank placeholder
            return asset as T;
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
    }

    public enum KeyCode
    {
        None,
        Escape
    }
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }
    public struct Touch
    {
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>
    /// Input of the current frame, which the host sets and Engine.Frame clears.
    /// </summary>
    public static class Input
    {
        public static bool mouseButtonDown;//left button pressed this frame
        public static Touch[] touches = new Touch[0];
        public static KeyCode keyUp;//key released this frame

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyUp(KeyCode key) => key == keyUp;
    }

    /// <summary>
    /// The host's seam, not Unity's API: frames, assets and a fresh game for the example and the tests.
    /// </summary>
    public static class Engine
    {
        // Start on scripts that have not started, then Update on all active scripts, then the frame's input ends.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            List<MonoBehaviour> scripts = MonoBehaviour.all.ToList();
            foreach (MonoBehaviour m in scripts.Where(s => !s.started && s.gameObject.activeInHierarchy))
            {
                m.started = true;
                m.Call("Start");
            }
            // Only Start and Update are called. LateUpdate and FixedUpdate, which Unity also
            // calls, are not, and this stub has no way to disable a single script.
            foreach (MonoBehaviour m in scripts.Where(s => s.started && !s.destroyed && s.gameObject.activeInHierarchy))
                m.Call("Update");
            MonoBehaviour.all.RemoveAll(s => s.destroyed);
            Input.mouseButtonDown = false;
            Input.touches = new Touch[0];
            Input.keyUp = KeyCode.None;
        }

        // The asset leaves the scene; Resources.Load finds it under the path.
        public static void AddAsset(string path, GameObject asset)
        {
            GameObject.roots.Remove(asset);
            Resources.assets[path] = asset;
        }

        public static void Clear()
        {
            GameObject.roots.ToList().ForEach(Object.Destroy);
            MonoBehaviour.all.Clear();
            Resources.assets.Clear();
            PlayerPrefs.DeleteAll();
            EventSystems.EventSystem.current.overGameObject = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        // No renderer here: the size follows nothing.
        public void SetNativeSize()
        {
        }
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public bool overGameObject;//the pointer is over a UI object, set by the host

        public bool IsPointerOverGameObject() => overGameObject;
        public bool IsPointerOverGameObject(int pointerId) => overGameObject;
    }

    public class PointerEventData
    {
        public GameObject pointerDrag;
        public Vector2 position;
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
