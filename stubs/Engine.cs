// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): objects and components,
// their messages, the frame loop with coroutines, maths, input, 2D circle overlaps, sprites and sound.
// Only what the game's scripts call, plus what the host (example/, tests/) needs to build a scene
// and run its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// The rotation argument is ignored here, unlike Unity, which applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, copies, position - original.transform.position);
            copy.name = original.name + "(Clone)";
            foreach (var pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, copies);
                }
            }
            copy.transform.parent = parent;
            if (copy.live)
            {
                copy.Enable();
            }
            return copy;
        }

        static GameObject Clone(GameObject original, Dictionary<object, object> copies, Vector3 offset)
        {
            var copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.position = original.transform.position + offset;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, copies, offset).transform.parent = copy.transform;
            }
            return copy;
        }

        // Public and [SerializeField] fields, as Unity serializes them; references into the original's
        // own hierarchy are pointed at the copy's.
        static void CopyFields(object from, object to, Dictionary<object, object> copies)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), copies));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value != null && copies.TryGetValue(value, out object copy))
            {
                return copy;
            }
            if (value is Array array)
            {
                var list = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    list.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return list;
            }
            if (value is IList items && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in items)
                {
                    list.Add(CopyValue(item, copies));
                }
                return list;
            }
            // Any other object, such as an instance of a plain serializable class, is shared here
            // between the original and the copy, whereas Unity gives the copy its own instance.
            return value;
        }

        /// <summary>
        /// Destruction happens at once here, while Unity waits until the end of the frame. A
        /// Component passed in is left alone, whereas Unity removes it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject && !gameObject.destroyed)
            {
                if (gameObject.live)
                {
                    gameObject.Disable();
                }
                gameObject.transform.parent = null;
                gameObject.Kill();
            }
        }

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.all.Where(g => g.live).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>()
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static bool loading;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public bool isPrefab; // host: an object outside the scene, never found or updated

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;

        /// <summary>
        /// Every object gets a RectTransform here, while a plain Unity GameObject gets a Transform,
        /// so a cast to RectTransform holds on any object.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new RectTransform());
            all.Add(this);
        }

        internal bool live
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelf || t.gameObject.destroyed || t.gameObject.isPrefab) return false;
                }
                return !loading;
            }
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Unity sends Awake and OnEnable at once when the object is active, but this sends only
        /// OnValidate, an editor-only message in Unity. On an already live object the new component
        /// gets Start and Update from later frames, but no Awake or OnEnable unless the object is
        /// enabled again.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Engine.Send(component, "OnValidate");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            bool wasLive = live;
            activeSelf = value;
            if (!wasLive && live)
            {
                Enable();
            }
            else if (wasLive && !live)
            {
                Disable();
            }
        }

        internal void Enable()
        {
            foreach (Component component in components.ToArray())
            {
                if (!component.awoken)
                {
                    component.awoken = true;
                    Engine.Send(component, "Awake");
                }
                Engine.Send(component, "OnEnable");
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) child.gameObject.Enable();
            }
        }

        internal void Disable()
        {
            foreach (Component component in components.Where(c => c.awoken).ToArray())
            {
                Engine.Send(component, "OnDisable");
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) child.gameObject.Disable();
            }
        }

        internal void Kill()
        {
            destroyed = true;
            all.Remove(this);
            foreach (Component component in components.Where(c => c.awoken))
            {
                Engine.Send(component, "OnDestroy");
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Kill();
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Inactive children are searched too here, unlike Unity's default, which skips components
        /// on inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null) found = child.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition;
        public Vector3 localScale = Vector3.one;

        // Children keep their place beside the parent when it moves.
        public Vector3 position
        {
            get => worldPosition;
            set
            {
                foreach (Transform child in children)
                {
                    child.position += value - worldPosition;
                }
                worldPosition = value;
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class ScriptableObject : Object { }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Coroutines here stop only when the owner's object is destroyed; Unity also stops them
        /// when the object is deactivated.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Engine.Coroutine { owner = this, body = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The host's side of the engine: sends the messages and runs the frames.
    /// </summary>
    public static class Engine
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
        }

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        internal static void Send(Component component, string message)
        {
            if (!messages.TryGetValue((component.GetType(), message), out MethodInfo method))
            {
                for (Type type = component.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(component.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            try
            {
                if (coroutine.body.MoveNext())
                {
                    coroutine.frame = frame;
                    // Any yielded value other than WaitForSeconds, Unity's WaitUntil among them,
                    // waits a single frame here.
                    coroutine.until = coroutine.body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            coroutines.Remove(coroutine);
        }

        /// <summary>
        /// Runs one frame of the given length: Start, Update, then the coroutines whose wait is over.
        /// </summary>
        public static void Frame(float seconds)
        {
            // Only Start and Update are sent here; FixedUpdate and LateUpdate, which Unity also
            // runs, never are.
            frame++;
            Time.deltaTime = seconds;
            Time.now += seconds;
            Input.NextFrame();
            foreach (Component component in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!component.started && component.gameObject.live)
                {
                    component.started = true;
                    Send(component, "Start");
                }
            }
            foreach (Component component in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (component.started && component.gameObject.live) Send(component, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.gameObject.destroyed)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutines.Contains(coroutine) && coroutine.frame < frame && Time.now >= coroutine.until - 1e-4)
                {
                    Step(coroutine);
                }
            }
        }
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float time => (float)now;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
        public override string ToString() => $"({x:F1}, {y:F1})";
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

        public static Vector3 right => new Vector3(1, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                return length > 1e-5f ? this * (1 / length) : new Vector3(0, 0);
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public struct Rect
    {
        /// <summary>
        /// The values are dropped in this stub; Unity's Rect keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed makes every run draw the same numbers, while Unity seeds its generator
        /// differently each run.
        /// </summary>
        static readonly System.Random random = new System.Random(1);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string absoluteURL = ""; // host: the page's address
        public static readonly List<string> calls = new List<string>(); // host: what the page was sent
        public static bool quit; // host: the game asked to quit

        public static void ExternalCall(string functionName, params object[] args)
        {
            string call = functionName + "(" + string.Join(", ", args) + ")";
            Console.WriteLine($"{Time.time,7:F2} page: {call}");
            calls.Add(call);
        }

        public static void Quit()
        {
            // Only sets the flag the host checks; Unity ends the player.
            quit = true;
        }
    }

    public static class Screen
    {
        public static int width = 1920; // host
        public static int height = 1080; // host
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null)
        {
            Console.WriteLine($"{Time.time,7:F2} {message}");
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine($"{Time.time,7:F2} error: {message}");
        }
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        /// <summary>
        /// Host: the key goes down; GetKeyDown sees it during the next frame.
        /// </summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public class Collider2D : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            // Every Collider2D counts here as a circle of its radius, whatever its shape in Unity,
            // and layers are not filtered. A collider of radius 0.5 at (0.9, 0) overlaps a circle
            // of radius 0.5 at the origin, since 0.81 is below 1.
            return Object.FindObjectsOfType<Collider2D>().Where(c =>
            {
                Vector2 d = (Vector2)c.transform.position - point;
                return d.x * d.x + d.y * d.y < (radius + c.radius) * (radius + c.radius);
            }).ToArray();
        }
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public readonly List<AudioClip> played = new List<AudioClip>(); // host reads it

        /// <summary>
        /// Only records the clip; unlike Unity, nothing is played.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>(); // host

        /// <summary>
        /// Destroys the loaded scene's objects and builds the scene of that index again.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // Loads at once here, while Unity finishes the load only in the next frame. Every
            // coroutine is dropped, and Start waits for the next Frame.
            foreach (GameObject gameObject in GameObject.all.Where(g => g.transform.parent == null).ToArray())
            {
                Object.Destroy(gameObject);
            }
            Engine.coroutines.Clear();
            GameObject.loading = true;
            builders[sceneBuildIndex]();
            GameObject.loading = false;
            foreach (GameObject gameObject in GameObject.all.Where(g => g.transform.parent == null && g.live).ToArray())
            {
                gameObject.Enable();
            }
        }
    }
}
