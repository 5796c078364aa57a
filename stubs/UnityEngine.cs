// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement
// and TMPro). It is not Unity: it holds only the members that the game's scripts call, doing their work plainly,
// and the host side (Engine, Input's state, SceneManager.builder) that example/ and tests/ use to build a scene
// and run frames. One frame is 1/60 s: Awake and Start, FixedUpdate with the physics step, Update, then
// coroutines, Invoke and delayed Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Unity's fake null: a destroyed object equals null
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() => Engine.all<T>().FirstOrDefault();

        /// <summary>
        /// The copy is always made active and keeps the source's name; Unity keeps the original's
        /// active state and adds (Clone) to the name.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = clone(source, null);
            copy.active = true;
            copy.transform.rotation = rotation;
            copy.transform.position = position;
            return (T)(original is GameObject ? copy : (Object)copy.components[source.components.IndexOf((Component)(Object)original)]);
        }

        static GameObject clone(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.parent = parent;
            foreach (Component c in source.components.Skip(1))
            {
                // A shallow copy: references into the source hierarchy still point there, and the
                // awoke and started flags carry over, so a clone of a started behaviour never gets
                // Awake or Start; Unity remaps such references and calls both on the clone.
                Component k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            foreach (Transform child in source.transform.children)
                clone(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Without a delay the object goes at once, and only a GameObject is accepted; Unity
        /// destroys at the end of the frame and can remove a single component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            GameObject go = (GameObject)obj;
            if (t > 0)
                Engine.later.Add((Time.time + t, null, () => Destroy(go)));
            else if (!go.destroyed)
            {
                go.transform.parent = null;
                kill(go);
            }
        }

        static void kill(GameObject go)
        {
            go.destroyed = true;
            Engine.objects.Remove(go);
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                kill(child.gameObject);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next frame, whereas Unity calls it inside AddComponent on an
            // active object.
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy);

        public void SendMessage(string method, object value = null)
        {
            // A method no behaviour has is skipped silently; Unity by default logs an error when
            // nothing receives the message.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                b.call(method, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoke, started;

        public void StartCoroutine(IEnumerator routine)
        {
            // A wait of 0 is due at the current time, so a routine started in Update that yields
            // null resumes that same frame, even once its object is inactive; Unity resumes next
            // frame and stops it on deactivation.
            if (routine.MoveNext())
                Engine.later.Add((Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), this, () => StartCoroutine(routine)));
        }

        public void Invoke(string method, float delay) => Engine.later.Add((Time.time + delay, this, () => call(method)));

        internal void call(string method, object arg = null)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Enabled is required here for Awake too, while Unity calls Awake on a disabled
            // behaviour of an active object.
            if (m != null && enabled && gameObject.activeInHierarchy)
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        Vector3 pos;
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// A parent's rotation and scale are not passed on to children here, unlike Unity; only
        /// position moves with the parent.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        // world position; children move with their parent
        public Vector3 position
        {
            get => pos;
            set
            {
                Vector3 d = value - pos;
                pos = value;
                foreach (Transform c in children)
                    c.position += d;
            }
        }
        public Transform parent
        {
            get => up;
            set
            {
                up?.children.Remove(this);
                up = value;
                value?.children.Add(this);
            }
        }
        public Transform root => up is null ? this : up.root;
        public Transform GetChild(int index) => children[index];
        public Vector3 forward => rotation * Vector3.forward;
        public void Translate(Vector3 v, Space space = Space.Self) => position += space == Space.World ? v : rotation * v;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);
    }

    // the host side: the scene's objects and the frame loop
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<(float at, Object owner, Action act)> later = new List<(float, Object, Action)>();
        static float fixedTime;

        internal static List<T> all<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Application.quit; i++)
                Frame();
        }

        static void Frame()
        {
            foreach (MonoBehaviour b in all<MonoBehaviour>().Where(b => !b.awoke))
            {
                b.awoke = true;
                b.call("Awake");
            }
            foreach (MonoBehaviour b in all<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                b.call("Start");
            }
            Time.unscaledDeltaTime = 1 / 60f;
            float dt = Time.unscaledDeltaTime * Time.timeScale;
            for (fixedTime += dt; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in all<MonoBehaviour>())
                    b.call("FixedUpdate");
                Physics.step();
            }
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (MonoBehaviour b in all<MonoBehaviour>())
                b.call("Update");
            foreach (var job in later.Where(j => j.at <= Time.time).ToList())
            {
                later.Remove(job);
                if (job.owner is null || !job.owner.destroyed)
                    job.act();
            }
            Input.mouseDown = false;
        }
    }

    public class AsyncOperation
    {
        public bool isDone = true;
        public float progress = 1;
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, timeScale = 1, fixedDeltaTime = 0.02f;
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    // held keys, the mouse button (down for one frame), touches, axes and tilt are set by the host
    public static class Input
    {
        public static HashSet<string> keys = new HashSet<string>();
        public static bool mouseDown;
        public static List<Touch> touches = new List<Touch>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 acceleration;

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => mouseDown;
        public static bool GetKey(string key) => keys.Contains(key);
        /// <summary>
        /// An axis that is not set gives 0, where Unity throws for an undefined axis.
        /// </summary>
        public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool quit;
        public static void Quit() => quit = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static float GetFloat(string key) => (float)prefs.GetValueOrDefault(key, 0f);
        public static void SetString(string key, string value) => prefs[key] = value;
        public static string GetString(string key) => (string)prefs.GetValueOrDefault(key, "");
        public static void DeleteAll() => prefs.Clear();
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static void FromJsonOverwrite(string json, object obj) => JsonConvert.PopulateObject(json, obj);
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
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            return d.magnitude <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / d.magnitude);
        }
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        System.Numerics.Quaternion q;
        public static Quaternion identity => new Quaternion { q = System.Numerics.Quaternion.Identity };
        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            new Quaternion { q = System.Numerics.Quaternion.CreateFromAxisAngle(new System.Numerics.Vector3(axis.x, axis.y, axis.z), angle * Mathf.Deg2Rad) };
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
        public static Vector3 operator *(Quaternion a, Vector3 v)
        {
            System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), a.q);
            return new Vector3(r.X, r.Y, r.Z);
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
        public static Color blue => new Color(0, 0, 1, 1);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum ForceMode { Force, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionY = 4 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public Vector3 position => transform.position;
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            velocity += new Vector3(x, y, z) * (mode == ForceMode.Force ? Time.fixedDeltaTime / mass : 1);
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
    }

    // every enabled collider is a box at its transform's position, its localScale the size
    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody b in Engine.all<Rigidbody>())
            {
                if (b.useGravity)
                    b.velocity.y -= 9.81f * dt;
                if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionY))
                    b.velocity.y = 0;
                b.velocity = b.velocity * Mathf.Clamp01(1 - b.drag * dt);
                b.transform.position += b.velocity * dt;
            }
            List<Collider> all = Engine.all<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Any two overlapping colliders are paired, with or without a Rigidbody, and solid
            // ones are never pushed apart; Unity needs a Rigidbody in the pair and separates
            // solids.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (Enumerable.Range(0, 3).All(k => Math.Abs(all[i].transform.position[k] - all[j].transform.position[k]) * 2 < all[i].transform.localScale[k] + all[j].transform.localScale[k]))
                        now.Add((all[i], all[j]));
            foreach (var (a, b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                if (!contacts.Contains((a, b)))
                    send(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                if (trigger)
                    send(a, b, "OnTriggerStay");
            }
            foreach (var (a, b) in contacts.Except(now).ToList())
                if ((a.isTrigger || b.isTrigger) && a != null && b != null)
                    send(a, b, "OnTriggerExit");
            contacts = now;
        }

        static void send(Collider a, Collider b, string message)
        {
            bool collision = message == "OnCollisionEnter";
            a.gameObject.SendMessage(message, collision ? new Collision { collider = b, gameObject = b.gameObject } : b);
            b.gameObject.SendMessage(message, collision ? new Collision { collider = a, gameObject = a.gameObject } : a);
        }

        // the nearest solid box that the ray enters ahead of its origin
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            // Triggers are never hit and the direction is not normalised, so distances count in
            // lengths of direction; Unity normalises it and by default hits triggers.
            foreach (Collider c in Engine.all<Collider>().Where(c => c.enabled && !c.isTrigger))
            {
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float lo = c.transform.position[i] - c.transform.localScale[i] / 2, hi = lo + c.transform.localScale[i];
                    float t1 = (lo - origin[i]) / direction[i], t2 = (hi - origin[i]) / direction[i];
                    if (direction[i] != 0)
                    {
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                    else if (origin[i] < lo || origin[i] > hi)
                        near = float.PositiveInfinity;
                }
                if (near > 0 && near <= far && near <= maxDistance)
                {
                    maxDistance = near;
                    hit = new RaycastHit { transform = c.transform, point = origin + direction * near };
                }
            }
            return hit.transform != null;
        }
    }

    public class Texture : Object { }

    public class Mesh : Object { }

    public class Material
    {
        public Color color;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public void SetColor(string name, Color value) => color = value;
        public void SetTexture(string name, Texture value) => mainTexture = value;
        public void SetTextureOffset(string name, Vector2 value) => mainTextureOffset = value;
    }

    public class Renderer : Behaviour
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        /// <summary>
        /// isPlaying never goes back to false, where Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public float fillAmount;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // LoadScene destroys every object and rebuilds the scene through the builder that the host registered
    public static class SceneManager
    {
        public static Action builder;
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name)
        {
            // Destruction and rebuilding happen at once; Unity finishes the load on a later frame.
            foreach (GameObject o in Engine.objects.ToList())
                Object.Destroy(o);
            Engine.later.Clear();
            active.name = name;
            builder();
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            // The build index is ignored: the active scene is reloaded at once and the operation
            // returned already done.
            LoadScene(active.name);
            return new AsyncOperation();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
