// A plain stand-in for the Unity engine and ModTool, not the engine: only the members that src/
// and the host's part call. It simulates no physics and renders nothing; Host runs the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ModTool.Interface
{
    public abstract class ModBehaviour : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine
{
    /// <summary>The game's part: the objects of the level and its frames.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>Empties the level and sets the clock back to 0.</summary>
        public static void Clear()
        {
            objects.Clear();
            Time.time = Time.deltaTime = 0f;
        }

        /// <summary>Runs one frame of the given length: Start where due, then FixedUpdate, then Update.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => Runs(b) && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // Unity runs FixedUpdate on its own fixed step, zero or more times per frame; this
            // stub runs it exactly once per frame, with deltaTime set to the frame's length.
            foreach (var b in behaviours) if (Runs(b)) Call(b, "FixedUpdate");
            foreach (var b in behaviours) if (Runs(b)) Call(b, "Update");
        }

        static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Call(Component c, string method, params object[] args) =>
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Unity writes to its own console; this stub prints to standard output, and the tests
        /// count the text with its "Error: " prefix.
        /// </summary>
        public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message + " (" + context + ")");
    }

    public class Object
    {
        public string name;
        bool destroyed;

        internal virtual bool alive => !destroyed;
        /// <summary>
        /// Unity destroys at the end of the frame, together with the children; this stub marks only
        /// this object, at once.
        /// </summary>
        public static void Destroy(Object obj) => obj.destroyed = true;
        public static implicit operator bool(Object obj) => obj != null && obj.alive;
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        /// <summary>
        /// Unlike Unity, this calls no OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Unity calls Awake and OnEnable here; this stub calls neither, so scripts first run at
        /// Start on the next Host.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the named method on every component that has it, as physics does for trigger events.</summary>
        public void SendMessage(string methodName, object value)
        {
            // Unity by default logs an error when no component has the method; this stub stays
            // silent.
            foreach (var c in components.ToArray()) Host.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool alive => base.alive && gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public override string ToString() => gameObject.name + " (" + GetType().Name + ")";
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public enum Space { Self }

    /// <summary>Position and rotation in a parent hierarchy; no scale. Setting parent keeps the local values.</summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>
        /// relativeTo is ignored and Space has only Self, unlike Unity, which also has World.
        /// </summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => localRotation *= Quaternion.AngleAxis(angle, axis);
    }

    public class Camera : Behaviour
    {
        public static Camera main => Host.objects
            .Where(o => o && o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(c => c && c.enabled);
    }

    /// <summary>Keeps every trigger set, in order, so a caller sees which fired and how often.</summary>
    public class Animator : Behaviour
    {
        public readonly List<int> triggersSet = new List<int>();

        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => unchecked(hash * 31 + c));
        public void SetTrigger(int id) => triggersSet.Add(id);
    }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>A turn of angle degrees about axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360.0;
            var v = axis * (float)(Math.Sin(half) / axis.magnitude);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
