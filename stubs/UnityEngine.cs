// Stand-in for the Unity engine's object model and player loop: Object (a destroyed object equals
// null), GameObject, Component, Transform, MonoBehaviour (messages found by name, coroutines,
// Invoke), Instantiate, scene loading, Time, Input, Screen, Application, Debug, PlayerPrefs and
// Resources. No rendering. Host is the small class the host program drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original); }
        /// <summary>
        /// Takes effect within the call: the object equals null as soon as this returns, and its
        /// messages are sent before that. Unity delays the actual destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object o) { Host.Destroy(o); }
        public static void DontDestroyOnLoad(Object o) { Host.Root(o).keep = true; }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, isPrefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            Host.all.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Host.ActiveChanged(this, was);
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        /// <summary>
        /// Also finds components on inactive objects, where Unity's GetComponentInParent by default
        /// returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent) {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Host.ComponentAdded(c);
            return c;
        }

        /// <summary>
        /// A name holding '/' is compared whole here, while Unity treats it as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Host.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Host.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
    }

    public enum Space { Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (!(parentTransform is null)) parentTransform.children.Remove(this);
            parentTransform = p;
            if (!(p is null)) p.children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                localScale = Divide(scale, p is null ? Vector3.one : p.lossyScale);
            }
            Host.ActiveChanged(gameObject, was);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Vector3 position {
            get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform is null ? value : Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale); }
        }
        public Quaternion rotation {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
        /// <summary>
        /// Only direct children are matched, by their whole name; Unity's Transform.Find also
        /// accepts a '/'-separated path to deeper descendants.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy) Host.Send(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float resumeAt;
        internal int readyFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this };
            if (!gameObject.activeInHierarchy) {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            Host.Step(c);
            if (!c.done) Host.routines.Add(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.routines.Where(r => r.owner == this)) c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity 0.02 is only the default, and scripts can set
        /// it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Input
    {
        internal static bool pressed, wasPressed;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed && !wasPressed; }
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, where Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Prints the address rather than opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// <summary>Kept in one JSON file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values {
            get {
                if (values == null) {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : 0; }
        public static string GetString(string key) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll()
        {
            Values.Clear();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Loads from the Resources folder copied beside the program: a .json or .txt file as
    /// a TextAsset, a .png file as a Texture2D.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            foreach (string ext in new[] { ".json", ".txt" }) {
                if (File.Exists(file + ext)) return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
            }
            if (!File.Exists(file + ".png")) return null;
            Texture2D texture = new Texture2D(1, 1) { name = name };
            texture.LoadImage(File.ReadAllBytes(file + ".png"));
            return texture;
        }
    }

    /// <summary>
    /// The host-facing side of the engine: the host registers a builder per build index, loads a
    /// scene, lets time pass frame by frame (60 a second), sets the pointer and sends
    /// OnApplicationPause.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        static readonly Dictionary<int, System.Action> builders = new Dictionary<int, System.Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int activeScene = -1, frame;
        static int pendingScene = -1, holdAwake;
        static float fixedTime;

        /// <summary>Starts the engine afresh: no objects, time at 0, PlayerPrefs read from dataPath.</summary>
        public static void Start(string dataPath)
        {
            foreach (GameObject g in all.ToList()) DestroyTree(g);
            all.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear();
            activeScene = pendingScene = -1;
            frame = 0;
            Time.time = fixedTime = 0f;
            Time.timeScale = 1f;
            Input.pressed = Input.wasPressed = false;
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(int buildIndex, System.Action build) { builders[buildIndex] = build; }

        /// <summary>Marks an object of a builder as a prefab: outside the scene, never started or
        /// destroyed by a load, only copied with Instantiate.</summary>
        public static GameObject Prefab(GameObject go) { go.isPrefab = true; return go; }

        public static void LoadScene(int buildIndex)
        {
            bool first = activeScene < 0;
            foreach (GameObject g in SceneObjects().Where(g => g.transform.parent is null && !g.keep).ToList()) DestroyTree(g);
            activeScene = buildIndex;
            Console.WriteLine("[scene] " + buildIndex);
            int mark = behaviours.Count;
            holdAwake++;
            try { builders[buildIndex](); } finally { holdAwake--; }
            foreach (MonoBehaviour m in behaviours.Skip(mark).ToList()) {
                if (!m.destroyed && !m.awoken && IsInScene(m.gameObject) && m.gameObject.activeInHierarchy) Awaken(m);
            }
            if (!first) SendAll("OnLevelWasLoaded", buildIndex);
        }

        internal static void RequestScene(int buildIndex) { pendingScene = buildIndex; }

        public static void SetPointer(Vector2 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.pressed = pressed;
        }

        public static void ApplicationPause(bool paused) { SendAll("OnApplicationPause", paused); }

        public static void Wait(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n; i++) Frame();
        }

        /// <summary>One frame: Start, FixedUpdate steps with physics, Update, Invoke, coroutines,
        /// end of frame, then a requested scene load.</summary>
        public static void Frame()
        {
            frame++;
            float dt = Time.timeScale / 60f;
            Time.time += dt;
            RunStarts();
            Time.deltaTime = Time.fixedDeltaTime;
            while (Time.time - fixedTime >= Time.fixedDeltaTime - 1e-5f) {
                fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour m in Running()) Send(m, "FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = dt;
            RunStarts();
            // No LateUpdate is sent, where Unity calls LateUpdate on each running behaviour after
            // every frame's Update.
            foreach (MonoBehaviour m in Running()) Send(m, "Update");
            foreach (var call in invokes.Where(i => i.Item3 <= Time.time).ToList()) {
                invokes.Remove(call);
                if (!call.Item1.destroyed) Send(call.Item1, call.Item2);
            }
            RunRoutines(false);
            RunRoutines(true);
            routines.RemoveAll(r => r.done);
            Input.wasPressed = Input.pressed;
            if (pendingScene >= 0) {
                int scene = pendingScene;
                pendingScene = -1;
                LoadScene(scene);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour m in Running().Where(m => !m.started)) {
                m.started = true;
                Send(m, "Start");
            }
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.ToList().Where(m => !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList()) {
                if (c.done || c.owner.destroyed) { c.done = true; continue; }
                bool ready;
                if (c.wait is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (c.wait is WaitForSeconds) ready = Time.time >= c.resumeAt - 1e-5f;
                else if (c.wait is Coroutine inner) ready = inner.done;
                else if (c.wait is WWW www) ready = www.fetch.Wait(TimeSpan.FromSeconds(15));
                else ready = frame >= c.readyFrame;
                if (ready) Step(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done) {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception e) { Report(e); c.done = true; return; }
                if (!moved) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = frame + 1;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Console.Error.WriteLine("[exception] " + e);
        }

        internal static void SendAll(string message, object arg)
        {
            foreach (MonoBehaviour m in behaviours.ToList().Where(m => !m.destroyed && m.awoken && m.gameObject.activeInHierarchy)) Send(m, message, arg);
        }

        /// <summary>Calls the named message, public or not, with the argument when it takes one.</summary>
        internal static void Send(MonoBehaviour m, string message, object arg = null)
        {
            string key = m.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo method)) {
                for (Type t = m.GetType(); t != null && method == null; t = t.BaseType) {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(mi => mi.Name == message && mi.GetParameters().Length <= 1).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                }
                methods[key] = method;
            }
            if (method == null) return;
            try {
                method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (Exception e) {
                Report(e);
            }
        }

        internal static GameObject Root(Object o)
        {
            Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
            while (!(t.parent is null)) t = t.parent;
            return t.gameObject;
        }

        static bool IsInScene(GameObject g) { return !Root(g).isPrefab; }

        internal static IEnumerable<GameObject> SceneObjects() { return all.ToList().Where(g => !g.destroyed && IsInScene(g)); }

        static void Awaken(MonoBehaviour m)
        {
            m.awoken = true;
            Send(m, "Awake");
            if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour m)) return;
            behaviours.Add(m);
            if (holdAwake == 0 && IsInScene(m.gameObject) && m.gameObject.activeInHierarchy) Awaken(m);
        }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToList()) {
                foreach (GameObject d in Tree(child.gameObject)) yield return d;
            }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || holdAwake > 0 || !IsInScene(g)) return;
            foreach (GameObject d in Tree(g).Where(d => d.activeSelf).ToList()) {
                if (d.activeInHierarchy != now) continue;
                foreach (MonoBehaviour m in d.components.OfType<MonoBehaviour>().ToList()) {
                    if (m.destroyed) continue;
                    if (now) {
                        if (!m.awoken) Awaken(m);
                        else if (m.enabled) Send(m, "OnEnable");
                    } else {
                        if (m.awoken && m.enabled) Send(m, "OnDisable");
                        m.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g) {
                DestroyTree(g);
            } else if (o is Component c) {
                // A single destroyed component gets only OnDisable here, where Unity also sends
                // OnDestroy to a MonoBehaviour that had been awakened.
                if (c is MonoBehaviour m && m.awoken && m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
            } else {
                o.destroyed = true;
            }
        }

        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (GameObject d in Tree(g).ToList()) {
                foreach (MonoBehaviour m in d.components.OfType<MonoBehaviour>()) {
                    if (m.awoken && m.enabled && d.activeInHierarchy) Send(m, "OnDisable");
                    if (m.awoken) Send(m, "OnDestroy");
                    m.StopAllCoroutines();
                }
            }
            if (!(g.transform.parent is null)) g.transform.parent.children.Remove(g.transform);
            foreach (GameObject d in Tree(g).ToList()) {
                d.destroyed = true;
                foreach (Component c in d.components) {
                    c.destroyed = true;
                    behaviours.Remove(c as MonoBehaviour);
                }
                all.Remove(d);
            }
        }

        /// <summary>Copies a hierarchy with its components; references to objects inside the copy
        /// (fields, lists, a Button's listeners) point at the copy.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Tuple<Component, Component>> pairs = new List<Tuple<Component, Component>>();
            int mark = behaviours.Count;
            holdAwake++;
            GameObject copy;
            try {
                copy = CopyTree(source, null, map, pairs);
                foreach (var pair in pairs) CopyFields(pair.Item1, pair.Item2, map);
            } finally { holdAwake--; }
            copy.name = source.name + "(Clone)";
            if (holdAwake == 0) {
                foreach (MonoBehaviour m in behaviours.Skip(mark).ToList()) {
                    if (!m.destroyed && !m.awoken && m.gameObject.activeInHierarchy) Awaken(m);
                }
            }
            return original is Component ? map[original] : copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Tuple<Component, Component>> pairs)
        {
            GameObject g = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            g.transform.parentTransform = parent;
            if (!(parent is null)) parent.children.Add(g.transform);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform))) {
                Component added = g.AddComponent(c.GetType());
                map[c] = added;
                pairs.Add(Tuple.Create(c, added));
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, g.transform, map, pairs);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!engineType && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v is Array a) {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v is Events.UnityEvent e) return e.Copy(target => map.TryGetValue(target, out Object mapped) ? mapped : target);
            return v;
        }
    }
}
