// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.SocialPlatforms):
// only the members that src/ calls, plus Host, which is not Unity's: it is how the example and the
// tests play the engine's part (scenes, frames, input). Art and sound are names only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {

    public struct Vector2 {
        public float x, y;
        public Vector2 (float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator * (Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator == (Vector2 a, Vector2 b) => (a - b).x * (a - b).x + (a - b).y * (a - b).y < 9.99999944E-11f;
        public static bool operator != (Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals (object other) => other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
        public override int GetHashCode () => HashCode.Combine(x, y);
        public static implicit operator Vector3 (Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2 (Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString () => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator - (Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator * (Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString () => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// <summary>A rotation about z only: one angle in degrees, positive counter-clockwise.</summary>
    public struct Quaternion {
        private float angle;
        public static Quaternion identity => default;
        public static Quaternion Euler (float x, float y, float z) => new Quaternion { angle = z };
        public Vector3 eulerAngles => new Vector3(0, 0, (angle % 360 + 360) % 360);
        public static Quaternion Inverse (Quaternion q) => Euler(0, 0, -q.angle);
        public static Quaternion operator * (Quaternion a, Quaternion b) => Euler(0, 0, a.angle + b.angle);
        public static Vector3 operator * (Quaternion q, Vector3 v) {
            double r = q.angle * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }
    }

    public struct Color {
        public float r, g, b, a;
        public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public struct LayerMask {
        public int value;
        public static implicit operator int (LayerMask mask) => mask.value;
        public static implicit operator LayerMask (int value) => new LayerMask { value = value };
    }

    public static class Mathf {
        public static int RoundToInt (float f) => (int)Math.Round(f);
        public static float Abs (float f) => Math.Abs(f);
    }

    public static class Random {
        private static System.Random random = new System.Random();
        public static void InitState (int seed) { random = new System.Random(seed); }
        public static int Range (int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// max is never returned, as NextDouble stays below 1, where Unity's float Range may return
        /// max as well.
        /// </summary>
        public static float Range (float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time {
        /// <summary>
        /// Every frame is exactly 1/60 s whatever the wall clock, where Unity measures each frame's
        /// real time; Host.Run(1) is thus 60 frames.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
    }

    public static class Debug {
        public static void Log (object message) => Console.WriteLine(message);
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host sets the pointer and what is pressed; presses last one frame.</summary>
    public static class Input {
        /// <summary>
        /// Unlike Unity's read-only Input, these are set by the host; only button 0 and the Escape
        /// key can be pressed.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool mouseDown, mouseUp;
        public static KeyCode keyDown;
        public static bool GetKeyDown (KeyCode key) => key != KeyCode.None && keyDown == key;
        public static bool GetMouseButtonDown (int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp (int button) => button == 0 && mouseUp;
    }

    public static class Screen {
        /// <summary>
        /// Plain fields the host may change, as Program's turn command does, where Unity's Screen
        /// reports the device.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        public static int targetFrameRate;
        /// <summary>
        /// Taken from the entry assembly's name, where Unity uses the product name in the player
        /// settings; it also names the prefs file.
        /// </summary>
        public static string productName => Assembly.GetEntryAssembly()?.GetName().Name ?? "Game";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only sets Host.quit and prints: the calling code runs on, and Program's loop stops at
        /// its next check, where Unity ends the player.
        /// </summary>
        public static void Quit () { Host.quit = true; Console.WriteLine("[quit]"); }
        /// <summary>The stand-in browser: prints the address.</summary>
        public static void OpenURL (string url) => Console.WriteLine("[open] " + url);
    }

    /// <summary>The device's storage: one small file in the user's home folder, a key=value a line.</summary>
    public static class PlayerPrefs {
        private static Dictionary<string, int> values;
        private static string Path => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "." + Application.productName + ".prefs");
        private static Dictionary<string, int> Values => values ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();
        public static int GetInt (string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        /// <summary>
        /// Each SetInt and DeleteAll rewrites the whole file at once, where Unity writes on
        /// PlayerPrefs.Save or at quit; only ints can be stored here.
        /// </summary>
        public static void SetInt (string key, int value) { Values[key] = value; Save(); }
        public static void DeleteAll () { Values.Clear(); Save(); }
        private static void Save () => File.WriteAllLines(Path, Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class WWW {
        public static string EscapeURL (string s) => System.Net.WebUtility.UrlEncode(s);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    public class MissingReferenceException : Exception { public MissingReferenceException (string message) : base(message) { } }

    public class Object {
        public string name { get; set; }
        internal bool destroyed;

        private static bool Dead (Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator == (Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator != (Object a, Object b) => !(a == b);
        public static implicit operator bool (Object o) => !Dead(o);

        public static void Destroy (Object obj) => Host.destroying.Add(obj);
        public static void DontDestroyOnLoad (Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;
        /// <summary>
        /// Gives the first match in creation order among active objects; Unity promises no order.
        /// </summary>
        public static T FindObjectOfType<T> () where T : Object => Host.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public static GameObject Instantiate (GameObject original) => Host.Copy(original, null, null);
        public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) => Host.Copy(original, null, t => { t.position = position; t.rotation = rotation; });
        public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Host.Copy(original, parent, t => { t.position = position; t.rotation = rotation; });
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true, inScene = true, kept;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject () : this("New Game Object") { }
        /// <summary>
        /// Every object gets a RectTransform, where Unity gives a plain Transform to objects
        /// outside the UI.
        /// </summary>
        public GameObject (string name) : this(name, new RectTransform()) { }
        internal GameObject (string name, Transform transform) {
            this.name = name;
            Host.objects.Add(this);
            if (transform != null) Attach(transform);
        }

        internal Component Attach (Component c) {
            c.gameObject = this;
            components.Add(c);
            if (c is Transform t) transform = t;
            return c;
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public T AddComponent<T> () where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Runs Awake for every behaviour still waiting for it, not only the new one, and for none
        /// while a scene is being built; Unity calls the new component's Awake within AddComponent
        /// when its object is active.
        /// </summary>
        public Component AddComponent (Type componentType) {
            Component c = Attach((Component)Activator.CreateInstance(componentType));
            Host.AwakeAll();
            return c;
        }
        public T GetComponent<T> () => components.OfType<T>().FirstOrDefault();
        public void SetActive (bool value) {
            activeSelf = value;
            if (value) Host.AwakeAll();
        }
        public static GameObject Find (string name) => Host.Live().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object {
        private GameObject owner;
        public GameObject gameObject {
            get => destroyed ? throw new MissingReferenceException("The " + GetType().Name + " has been destroyed.") : owner;
            internal set => owner = value;
        }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T> () => gameObject.GetComponent<T>();
        /// <summary>Instantiate's copy: engine components copy all they hold.</summary>
        internal virtual Component Clone () => (Component)MemberwiseClone();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    /// <summary>
    /// Host calls only Awake, Start, Update, Invoke targets and coroutines; OnEnable, OnDisable,
    /// OnDestroy, LateUpdate, FixedUpdate and collision messages are never sent, unlike Unity.
    /// </summary>
    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine (IEnumerator routine) {
            var c = new Coroutine { owner = this, routine = routine };
            if (Host.Step(c)) Host.routines.Add(c);
            return c;
        }

        public void Invoke (string methodName, float time) => Host.timers.Add((this, methodName, Time.time + time));

        /// <summary>A fresh component: the serialized fields are copied by Host.Copy, the others keep their initializers.</summary>
        internal override Component Clone () {
            var m = (MonoBehaviour)Activator.CreateInstance(GetType());
            m.enabled = enabled;
            return m;
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float until;
    }
    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds (float seconds) { this.seconds = seconds; }
    }

    /// <summary>Every object's transform; the rect members serve the UI objects.</summary>
    public class Transform : Component {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild (int index) => children[index];
        internal IEnumerable<Transform> Children => children;

        public Vector3 position {
            // Parent scale is ignored: a child at local (1, 0) under a parent scaled by 2 sits 1
            // unit from it, not 2 as in Unity.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 up => rotation * new Vector3(0, 1, 0);
        public Vector3 right => rotation * new Vector3(1, 0, 0);

        public void SetParent (Transform newParent) => SetParent(newParent, true);
        public void SetParent (Transform newParent, bool worldPositionStays) {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) {
                position = p;
                rotation = r;
            }
        }

        internal override Component Clone () {
            var t = (Transform)MemberwiseClone();
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform {
        /// <summary>
        /// Plain fields with no layout: anchoredPosition, the anchors and the offsets move nothing
        /// and do not touch position, unlike Unity's RectTransform.
        /// </summary>
        public Vector2 anchoredPosition, anchorMin, anchorMax, offsetMin, offsetMax;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        /// <summary>
        /// The first active camera of any tag, where Unity's Camera.main takes the first enabled
        /// one tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    /// <summary>Blank art: a name only.</summary>
    public class Sprite : Object { }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class AudioClip : Object { }

    /// <summary>The stand-in speaker: Play prints the clip's name.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        public void Play () => Console.WriteLine("[sound] " + clip?.name);
    }

    public class ParticleSystem : Component {
        private Color color = Color.white;
        public MainModule main => new MainModule { system = this };
        public struct MainModule {
            internal ParticleSystem system;
            public Color startColor { get => system.color; set => system.color = value; }
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool (RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D {
        public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>Nearest first; the collider that the ray starts in is skipped.</summary>
        public static RaycastHit2D[] RaycastAll (Vector2 origin, Vector2 direction, float distance, int layerMask = -1) {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (BoxCollider2D c in Host.Live().SelectMany(g => g.components).OfType<BoxCollider2D>()) {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // The box is size centred on the position, with no offset, scale or rotation,
                // where Unity sizes and turns it with its transform.
                Vector2 min = (Vector2)c.transform.position - c.size * 0.5f, max = (Vector2)c.transform.position + c.size * 0.5f;
                // Unity by default reports the collider a ray starts in, at distance 0; here a
                // start exactly on the box's edge counts as outside.
                if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y)
                    continue;
                float enter = 0, exit = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit))
                    hits.Add(new RaycastHit2D { collider = c, distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Slab (float o, float d, float min, float max, ref float enter, ref float exit) {
            if (Math.Abs(d) < 1e-6f)
                return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }

    public class ScriptableObject : Object {
        /// <summary>
        /// Neither Awake nor OnEnable runs on the new object, where Unity's CreateInstance calls
        /// both.
        /// </summary>
        public static ScriptableObject CreateInstance (Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }

    /// <summary>Stands in for Unity's asset loading: each Resources/&lt;path&gt;/*.json beside the program is one asset.</summary>
    public static class Resources {
        public static Object[] LoadAll (string path, Type systemTypeInstance) {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(dir))
                return new Object[0];
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f).Select(f => {
                ScriptableObject asset = ScriptableObject.CreateInstance(systemTypeInstance);
                asset.name = Path.GetFileNameWithoutExtension(f);
                Fill(asset, JsonDocument.Parse(File.ReadAllText(f)).RootElement);
                return (Object)asset;
            }).ToArray();
        }

        private static void Fill (object target, JsonElement json) {
            foreach (JsonProperty p in json.EnumerateObject()) {
                // Only public fields are filled, matched by the exact JSON key, and keys with no
                // such field are skipped; Unity's serializer also fills private [SerializeField]
                // fields.
                FieldInfo f = target.GetType().GetField(p.Name);
                if (f != null)
                    f.SetValue(target, Read(p.Value, f.FieldType));
            }
        }

        private static object Read (JsonElement json, Type type) {
            if (type.IsEnum)
                return Enum.Parse(type, json.GetString());
            if (type == typeof(bool))
                return json.GetBoolean();
            if (type.IsPrimitive)
                return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray) {
                var array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in json.EnumerateArray())
                    array.SetValue(Read(e, type.GetElementType()), i++);
                return array;
            }
            object value = Activator.CreateInstance(type);
            Fill(value, json);
            return value;
        }
    }

    /// <summary>Routes to the platform that was activated; before that nobody is signed in.</summary>
    public static class Social {
        public static ISocialPlatform Active { get; set; } = new Nobody();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore (long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI () => Active.ShowLeaderboardUI();

        internal class Nobody : ISocialPlatform, ILocalUser {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public void Authenticate (Action<bool> callback) => callback(false);
            public void ReportScore (long score, string board, Action<bool> callback) => callback(false);
            public void ShowLeaderboardUI () { }
        }
    }

    /// <summary>
    /// Not Unity's: the host's side of the engine. The example and the tests register the scenes,
    /// load one, run frames and set the input through it.
    /// </summary>
    public static class Host {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroying = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, float at)> timers = new List<(MonoBehaviour, string, float)>();
        private static List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool building;
        internal static int? pendingScene;
        public static int activeScene { get; private set; }
        public static string activeSceneName => scenes[activeScene].name;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;

        /// <summary>Scenes go in build order, each with the code that makes its objects.</summary>
        public static void AddScene (string name, Action build) {
            if (SceneIndex(name) < 0)
                scenes.Add((name, build));
        }
        internal static int SceneIndex (string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>A fresh start of the program: every object goes, kept ones too, and the scene is loaded.</summary>
        public static void Start (string scene) {
            foreach (GameObject g in objects.ToList().Where(g => !g.destroyed))
                Kill(g);
            destroying.Clear();
            routines.Clear();
            timers.Clear();
            pendingScene = null;
            quit = false;
            Social.Active = new Social.Nobody();
            Load(SceneIndex(scene));
        }

        /// <summary>Keeps an object and its children out of the scene, as a prefab that Instantiate copies.</summary>
        public static GameObject Prefab (GameObject root) {
            foreach (Transform t in Tree(root.transform)) {
                t.gameObject.inScene = false;
                objects.Remove(t.gameObject);
            }
            return root;
        }

        public static void Run (float seconds) {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
                Frame();
        }

        public static void Frame () {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && Runs(b))) {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started && Runs(b)))
                Call(b, "Update");
            // Coroutines run on while their object is inactive, where Unity stops them when the
            // object is deactivated.
            foreach (Coroutine c in routines.ToList().Where(c => !(c.routine.Current is WaitForEndOfFrame) && Time.time >= c.until))
                Resume(c);
            foreach (var t in timers.ToList().Where(t => Time.time >= t.at)) {
                timers.Remove(t);
                if (t.owner)
                    Call(t.owner, t.method);
            }
            foreach (Coroutine c in routines.ToList().Where(c => c.routine.Current is WaitForEndOfFrame))
                Resume(c);
            Input.mouseDown = Input.mouseUp = false;
            Input.keyDown = KeyCode.None;
            EndOfFrame();
            if (pendingScene is int next) {
                pendingScene = null;
                Load(next);
                EndOfFrame();
            }
        }

        internal static IEnumerable<GameObject> Live () => objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        private static IEnumerable<MonoBehaviour> Behaviours () => objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        private static bool Runs (MonoBehaviour b) => b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;

        private static IEnumerable<Transform> Tree (Transform t) => new[] { t }.Concat(t.Children.SelectMany(Tree));

        /// <summary>Calls a lifecycle method; as in Unity, what it throws is logged and the frame goes on.</summary>
        private static void Call (MonoBehaviour b, string name) {
            if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
                methods[(b.GetType(), name)] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try {
                m?.Invoke(b, null);
            } catch (TargetInvocationException e) {
                Log(e.InnerException);
            }
        }

        /// <summary>Awake for each behaviour on an active scene object that has not had it, in creation order.</summary>
        internal static void AwakeAll () {
            if (building)
                return;
            for (int i = 0; i < objects.Count; i++) {
                GameObject g = objects[i];
                if (!g.destroyed && g.inScene && g.activeInHierarchy)
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList()) {
                        b.awoken = true;
                        Call(b, "Awake");
                    }
            }
        }

        internal static bool Step (Coroutine c) {
            if (!c.routine.MoveNext())
                return false;
            // Only WaitForSeconds and WaitForEndOfFrame are honoured: any other yielded value, a
            // nested coroutine included, resumes on the next frame, where Unity waits for that
            // coroutine to finish.
            if (c.routine.Current is WaitForSeconds w)
                c.until = Time.time + w.seconds;
            return true;
        }

        private static void Resume (Coroutine c) {
            try {
                if (!Step(c))
                    routines.Remove(c);
            } catch (Exception e) {
                routines.Remove(c);
                Log(e);
            }
        }

        private static void Log (Exception e) {
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }

        private static void EndOfFrame () {
            foreach (Object o in destroying.ToList()) {
                if (o is GameObject g && !g.destroyed) {
                    g.transform.SetParent(null);
                    Kill(g);
                } else if (o is Component c && !c.destroyed) {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            destroying.Clear();
            routines.RemoveAll(c => c.owner.destroyed);
            timers.RemoveAll(t => t.owner.destroyed);
        }

        private static void Kill (GameObject g) {
            foreach (Transform t in Tree(g.transform).ToList()) {
                objects.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components)
                    c.destroyed = true;
            }
        }

        private static void Load (int index) {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
                Kill(g);
            activeScene = index;
            building = true;
            try {
                scenes[index].build();
            } finally {
                building = false;
            }
            AwakeAll();
        }

        /// <summary>Instantiate: copies the tree into the scene; serialized fields that point into it point at the copies.</summary>
        internal static GameObject Copy (GameObject original, Transform parent, Action<Transform> place) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is MonoBehaviour))
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Serialized))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            if (parent != null)
                copy.transform.SetParent(parent);
            place?.Invoke(copy.transform);
            AwakeAll();
            return copy;
        }

        private static GameObject Clone (GameObject g, Dictionary<Object, Object> map) {
            var copy = new GameObject(g.name, null) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
            map[g] = copy;
            foreach (Component c in g.components)
                map[c] = copy.Attach(c.Clone());
            foreach (Transform child in g.transform.Children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static bool Serialized (FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
            && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>));

        private static object Remap (object value, Dictionary<Object, Object> map) {
            if (value is Object o && map.TryGetValue(o, out Object copy))
                return copy;
            if (value is Object[] array) {
                var copied = (Object[])Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copied[i] = (Object)Remap(array[i], map);
                return copied;
            }
            // Any other value keeps its reference, so a List or an array of non-Object items is
            // shared by the original and the copy, where Unity's Instantiate gives the copy its
            // own.
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    /// <summary>A load acts at the end of the frame.</summary>
    public static class SceneManager {
        public static void LoadScene (string sceneName) => Host.pendingScene = Host.SceneIndex(sceneName);
        public static void LoadScene (int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene () => new Scene { buildIndex = Host.activeScene };
    }
}

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        void Authenticate (Action<bool> callback);
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportScore (long score, string board, Action<bool> callback);
        void ShowLeaderboardUI ();
    }
}
