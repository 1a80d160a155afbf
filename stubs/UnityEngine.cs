// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering, UnityEngine.SceneManagement).
// It is not the engine: it keeps every live object, copies and destroys them, runs frames when the
// host's part calls Engine.RunFrame, and records particle and render settings. It draws, simulates
// and collides nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// This enum has fewer flags than Unity's HideFlags. DontSave and HideAndDontSave also hold
    /// other values than there (Unity's HideAndDontSave is 61), so a printed value need not match
    /// the engine's.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 4,
        HideAndDontSave = HideInHierarchy | HideInInspector | DontSave
    }

    /// <summary>
    /// Every object made is known until it is destroyed, active or not.
    /// </summary>
    public class Object
    {
        static readonly List<Object> live = new List<Object>();

        bool destroyed;

        public string name;

        public HideFlags hideFlags;

        public Object()
        {
            live.Add(this);
        }

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// Copies the GameObject with its children and components, and stands the copy at
        /// position and rotation under parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = original.Copy();
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.SetParent(parent);
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once here. Unity defers Destroy until after the current
        /// Update loop, so there a destroyed object still stands for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.OnDestroy();
        }

        internal virtual void OnDestroy()
        {
            destroyed = true;
            live.Remove(this);
        }

        internal void Register()
        {
            live.Add(this);
        }

        internal static List<T> Live<T>() => live.OfType<T>().ToList();

        /// <summary>
        /// The first live object of type T that is, or is on, an active GameObject.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            live.OfType<T>().FirstOrDefault(o => o is Component c ? c.gameObject.activeInHierarchy : o is GameObject g && g.activeInHierarchy);
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Live<Object>().Where(type.IsInstanceOfType).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// As in the engine, adding a ParticleSystem adds its ParticleSystemRenderer too.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            // Only the constructor runs here. Unlike Unity, neither AddComponent nor Instantiate
            // calls Awake, OnEnable or Start, and RunFrame calls only Update.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is ParticleSystem)
            {
                AddComponent<ParticleSystemRenderer>();
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// This object's components, then each child's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = components.OfType<T>().ToList();
            foreach (Transform child in transform.children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name) { hideFlags = hideFlags, activeSelf = activeSelf };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                copy.components.Add(component.Clone(copy));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Destroys the whole subtree.
        /// </summary>
        internal override void OnDestroy()
        {
            base.OnDestroy();
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.OnDestroy();
            }
            foreach (Component component in components.ToList())
            {
                component.OnDestroy();
            }
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();

        internal virtual Component Clone(GameObject owner)
        {
            // This is a shallow copy: fields pointing at objects inside the copied hierarchy keep
            // pointing at the original's. Unity's Instantiate remaps such references to the copy.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.Register();
            return copy;
        }

        /// <summary>
        /// Takes the component off its GameObject.
        /// </summary>
        internal override void OnDestroy()
        {
            base.OnDestroy();
            gameObject.components.Remove(this);
        }
    }

    /// <summary>
    /// World values are stored as given; only forward is worked out, from rotation.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position;

        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get; private set; }

        public Transform root => parent == null ? this : parent.root;

        public Vector3 forward => rotation * Vector3.forward;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Start(this, routine);
        }
    }

    /// <summary>
    /// The stand-in's own call for the host's part: RunFrame runs one frame of the game loop.
    /// </summary>
    public static class Engine
    {
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        /// <summary>
        /// Runs the routine to its first yield; RunFrame steps it after.
        /// </summary>
        internal static void Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
            }
        }

        /// <summary>
        /// Sets Time.deltaTime, calls Update on the behaviours of active GameObjects, then steps
        /// each routine whose behaviour still stands, unless a WaitUntil holds it.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Object.Live<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
            {
                // Update runs on every live behaviour of an active GameObject, with no enabled
                // flag to stop it. Unity skips disabled behaviours.
                behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in routines.ToList())
            {
                bool waiting = routine.Value.Current is WaitUntil wait && !wait.predicate();
                // A routine ends only when its behaviour is destroyed or the routine finishes.
                // Unity also stops a behaviour's coroutines when its GameObject is deactivated,
                // which does not happen here.
                if (!routine.Key || !waiting && !routine.Value.MoveNext())
                {
                    routines.Remove(routine);
                }
            }
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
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

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// The shortest turn that brings Vector3.forward onto the direction; identity for a zero
        /// vector.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            float length = forward.magnitude;
            if (length == 0)
            {
                return identity;
            }
            Vector3 f = (1 / length) * forward;
            if (f.z < -0.999999f)
            {
                return new Quaternion(0, 1, 0, 0);
            }
            // Unity's LookRotation keeps the result's up near Vector3.up. This shortest turn
            // matches Unity's forward direction, but its roll about that axis can differ.
            float norm = (float)Math.Sqrt(f.y * f.y + f.x * f.x + (1 + f.z) * (1 + f.z));
            return new Quaternion(-f.y / norm, f.x / norm, 0, (1 + f.z) / norm);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>
        /// NextDouble is below 1, so max is never returned; Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        public static Color red => new Color(1, 0, 0);
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always gives a new Shader with the given name. Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
    }

    /// <summary>
    /// Here a texture is made with no size. Unity's Texture2D has no parameterless constructor.
    /// </summary>
    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public readonly Shader shader;

        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public readonly HashSet<string> keywords = new HashSet<string>();

        public Color color;

        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }
    }

    public class AnimationCurve
    {
        public readonly List<Keyframe> keys = new List<Keyframe>();

        public void AddKey(Keyframe key)
        {
            keys.Add(key);
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    public enum ParticleSystemEmitterVelocityMode { Transform, Rigidbody }

    public enum ParticleSystemShapeType { Cone, Sphere }

    public enum ParticleSystemInheritVelocityMode { Initial }

    public enum ParticleSystemCollisionType { Planes, World }

    public enum ParticleSystemCollisionMode { Collision3D }

    public enum ParticleSystemRenderMode { Billboard, Stretch }

    public enum ParticleSystemSubEmitterType { Birth, Collision }

    [Flags]
    public enum ParticleSystemSubEmitterProperties { InheritNothing = 0, InheritSize = 1 }

    /// <summary>
    /// The engine's modules are handles on their system's settings. Here each module is a class
    /// that its system owns, so a module fetched into a local writes through to the system, and a
    /// copied system gets modules of its own.
    /// </summary>
    public class ParticleSystem : Component
    {
        public MainModule main { get; private set; } = new MainModule();

        public EmissionModule emission { get; private set; } = new EmissionModule();

        public ShapeModule shape { get; private set; } = new ShapeModule();

        public CollisionModule collision { get; private set; } = new CollisionModule();

        public InheritVelocityModule inheritVelocity { get; private set; } = new InheritVelocityModule();

        public SizeOverLifetimeModule sizeOverLifetime { get; private set; } = new SizeOverLifetimeModule();

        public SubEmittersModule subEmitters { get; private set; } = new SubEmittersModule();

        internal override Component Clone(GameObject owner)
        {
            ParticleSystem copy = (ParticleSystem)base.Clone(owner);
            copy.main = (MainModule)main.Copy();
            copy.emission = (EmissionModule)emission.Copy();
            copy.shape = (ShapeModule)shape.Copy();
            copy.collision = (CollisionModule)collision.Copy();
            copy.inheritVelocity = (InheritVelocityModule)inheritVelocity.Copy();
            copy.sizeOverLifetime = (SizeOverLifetimeModule)sizeOverLifetime.Copy();
            copy.subEmitters = (SubEmittersModule)subEmitters.Copy();
            return copy;
        }

        public abstract class Module
        {
            public bool enabled;

            internal Module Copy() => (Module)MemberwiseClone();
        }

        public class MainModule : Module
        {
            public bool playOnAwake, loop, startSize3D, startRotation3D;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemEmitterVelocityMode emitterVelocityMode;
            public float simulationSpeed, duration, startSizeMultiplier, startSpeedMultiplier, startRotationX;
            public MinMaxCurve gravityModifier, startLifetime, startSize, startSpeed;
        }

        public class EmissionModule : Module
        {
            public readonly Dictionary<int, Burst> bursts = new Dictionary<int, Burst>();
            public MinMaxCurve rateOverTime;
            public float rateOverTimeMultiplier;

            public void SetBurst(int index, Burst burst)
            {
                bursts[index] = burst;
            }
        }

        public class ShapeModule : Module
        {
            public bool alignToDirection;
            public ParticleSystemShapeType shapeType;
            public float radius;
        }

        public class CollisionModule : Module
        {
            public ParticleSystemCollisionType type;
            public ParticleSystemCollisionMode mode;
            public float lifetimeLoss, dampen, bounce;
            public bool enableDynamicColliders;
        }

        public class InheritVelocityModule : Module
        {
            public ParticleSystemInheritVelocityMode mode;
            public MinMaxCurve curve;
            public float curveMultiplier;
        }

        public class SizeOverLifetimeModule : Module
        {
            public bool separateAxes;
            public MinMaxCurve size;
        }

        public class SubEmittersModule : Module
        {
            public readonly List<(ParticleSystem system, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties, float emitProbability)> added =
                new List<(ParticleSystem, ParticleSystemSubEmitterType, ParticleSystemSubEmitterProperties, float)>();

            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties, float emitProbability)
            {
                added.Add((subEmitter, type, properties, emitProbability));
            }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant) : this(constant, constant)
            {
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
                curveMultiplier = 0;
                curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                constantMin = constantMax = 0;
                curveMultiplier = multiplier;
                this.curve = curve;
            }
        }

        public struct Burst
        {
            public float time, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;

            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval)
            {
                this.time = time;
                this.count = count;
                this.cycleCount = cycleCount;
                this.repeatInterval = repeatInterval;
            }
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// This is a plain field, so every read gives the same Material. Unity's Renderer.material
        /// gives the renderer its own copy on first read, so a reference comparison with a material
        /// kept elsewhere can come out differently there.
        /// </summary>
        public Material material;
        public bool receiveShadows;
        public Rendering.ShadowCastingMode shadowCastingMode;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float velocityScale, lengthScale;
    }

    public class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        /// <summary>
        /// The Rigidbody on this collider's GameObject or the nearest parent.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class Collision
    {
        public ContactPoint[] contacts;
        public Vector3 impulse;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty: src/ only imports this namespace.
    /// </summary>
    public static class Placeholder
    {
    }
}
