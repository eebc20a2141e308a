// Stand-in for the Unity engine (host): objects, components, a transform hierarchy, a little
// maths and physics, assets and the fixed-rate loop. Only what the plug-in, its modules and the
// example call, computed from their inputs. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original)
        {
            return Clone(original, original.name + "(Clone)", true);
        }

        /// <summary>Destroys a component, or a game object with its children and components.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, so the object is gone when this returns,
            // whereas Unity destroys it at the end of the current frame.
            if (!Alive(obj)) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)obj;
            foreach (Transform child in g.transform.children.ToArray()) Destroy(child.gameObject);
            g.transform.SetParent(null);
            foreach (Component k in g.components) k.destroyed = true;
            g.destroyed = true;
            GameObject.all.Remove(g);
        }

        /// <summary>
        /// Deep clone of a hierarchy: references inside it are pointed at the clone's own parts,
        /// references outside it are kept. A clone is in the world only when asked.
        /// </summary>
        internal static GameObject Clone(GameObject original, string cloneName, bool inWorld)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<Component>();
            GameObject Copy(GameObject source, Transform parent)
            {
                var copy = new GameObject(source.name, false) { layer = source.layer };
                map[source] = copy;
                map[source.transform] = copy.transform;
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                if (parent) copy.transform.Attach(parent);
                foreach (Component component in source.components)
                {
                    if (component is Transform) continue;
                    var clone = (Component)component.MemberwiseClone();
                    if (clone is MonoBehaviour behaviour) behaviour.started = false;
                    copy.components.Add(clone);
                    map[component] = clone;
                    copies.Add(clone);
                }
                foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform);
                return copy;
            }
            GameObject root = Copy(original, null);
            root.name = cloneName;
            root.inWorld = inWorld;
            // Every instance field, private and non-serialized ones too, is copied and remapped
            // here, whereas Unity's Instantiate copies only serialized fields and leaves the rest
            // at their initializers.
            foreach (Component clone in copies)
                for (Type t = clone.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(clone, Remap(f.GetValue(clone), map));
            foreach (MonoBehaviour behaviour in copies.OfType<MonoBehaviour>()) behaviour.Call("Awake");
            return root;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) listCopy.Add(Remap(item, map));
                    return listCopy;
                case IDictionary dictionary:
                    return Activator.CreateInstance(dictionary.GetType(), dictionary);
            }
            Type type = value.GetType();
            if (!type.IsValueType || type.IsPrimitive || type.IsEnum) return value;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(value, Remap(f.GetValue(value), map));
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool inWorld;
        public readonly Transform transform;
        public int layer;

        /// <summary>A new game object is in the world.</summary>
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inWorld)
        {
            this.name = name;
            this.inWorld = inWorld;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        /// <summary>In the world: not destroyed, and its root was made in the world, not as a prefab.</summary>
        internal bool live
        {
            get
            {
                Transform root = transform;
                while (root.parent) root = root.parent;
                return !destroyed && root.gameObject.inWorld;
            }
        }

        internal static T[] LiveComponents<T>() => all.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) behaviour.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        internal IEnumerable<T> GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Awake runs when added or cloned, Start before the first step, then FixedUpdate and Update each step.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal void Call(string message)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            method?.Invoke(this, null);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        /// <summary>Keeps the world position and rotation, as Unity does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            Attach(newParent);
            position = p;
            rotation = r;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 position
        {
            // No scale is kept: world position is the parent's position plus its rotation applied
            // to the local position, where Unity also applies the parents' scale.
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        /// <summary>
        /// A zero vector normalizes to zero, so the dot is 0 and the angle 90 degrees here, whereas
        /// Unity returns 0 when either vector is near zero.
        /// </summary>
        public static float Angle(Vector3 a, Vector3 b) =>
            (float)(Math.Acos(Math.Max(-1f, Math.Min(1f, Dot(a.normalized, b.normalized)))) * 180 / Math.PI);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            var q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Mathf
    {
        public const float Epsilon = 1.401298E-45f;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
    }

    public static class Time
    {
        public static float fixedDeltaTime = 1f / 60f;
        public static float deltaTime;
    }

    /// <summary>
    /// The host's loop, stepped by the example as Unity steps the world: Start once, then
    /// FixedUpdate and Update of every live, enabled behaviour at the fixed rate.
    /// </summary>
    public static class Simulation
    {
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                // Each step runs one FixedUpdate and one Update with deltaTime equal to
                // fixedDeltaTime, whereas Unity runs Update once per rendered frame at its own
                // rate.
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in GameObject.LiveComponents<MonoBehaviour>())
                    if (!b.started && !b.destroyed) { b.started = true; b.Call("Start"); }
                foreach (string message in new[] { "FixedUpdate", "Update" })
                    foreach (MonoBehaviour b in GameObject.LiveComponents<MonoBehaviour>())
                        if (b.enabled && !b.destroyed && b.gameObject.live) b.Call(message);
            }
        }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class PhysicMaterial : Object { }

    public abstract class Collider : Component
    {
        public PhysicMaterial material;
        internal abstract float Distance(Vector3 point);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Distance(Vector3 point) => Math.Max(0, Vector3.Distance(point, transform.position) - radius);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The body moves at once here, whereas Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public static class Physics
    {
        /// <summary>
        /// queryTriggerInteraction is ignored and colliders have no trigger flag here, so every
        /// collider on the mask counts, unlike Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            GameObject.LiveComponents<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Distance(position) <= radius).ToArray();

        /// <summary>Whether a collider on the mask lies across the segment from a to b.</summary>
        internal static bool Blocked(Vector3 a, Vector3 b, int layerMask) =>
            GameObject.LiveComponents<Collider>().Any(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                Vector3 ab = b - a;
                float t = Mathf.Clamp01(Vector3.Dot(c.transform.position - a, ab) / Math.Max(1e-6f, Vector3.Dot(ab, ab)));
                return c.Distance(a + ab * t) <= 0;
            });
    }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class Shader : Object { }
    public class Renderer : Component { }

    public class Material : Object
    {
        public Shader shader;
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
    }

    /// <summary>Keeps parameters and the state each layer plays.</summary>
    public class Animator : Behaviour
    {
        readonly List<string> layers = new List<string>();
        public readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public int GetLayerIndex(string layerName)
        {
            // An unknown name is added and gets the next index here, whereas Unity returns -1 for
            // a layer the controller lacks.
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }

        public void Play(string stateName, int layer) => states[layer] = stateName;
        /// <summary>
        /// Switches at once; the transition duration is ignored, where Unity blends over it.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => Play(stateName, layer);
        /// <summary>
        /// Does nothing here, unlike Unity, which advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void SetFloat(string parameter, float value) => floats[parameter] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored, so the value is set at once, where Unity moves it
        /// toward the value over time.
        /// </summary>
        public void SetFloat(string parameter, float value, float dampTime, float deltaTime) => floats[parameter] = value;
        public void SetBool(string parameter, bool value) => bools[parameter] = value;
    }

    /// <summary>
    /// Reads the placeholder bundle: one asset a line, "Type name [more]" (see the bundle's own
    /// header). A bundle already loaded is refused, as Unity refuses it.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path) || !loaded.Add(Path.GetFullPath(path))) return null;
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            var objects = new Dictionary<string, GameObject>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#")) continue;
                string rest = string.Join(" ", words.Skip(2));
                switch (words[0])
                {
                    case "GameObject":
                        int slash = words[1].LastIndexOf('/');
                        var g = new GameObject(words[1].Substring(slash + 1), false);
                        objects[words[1]] = g;
                        if (slash < 0) bundle.assets.Add(g);
                        else g.transform.Attach(objects[words[1].Substring(0, slash)].transform);
                        foreach (string component in words.Skip(2)) g.AddComponent(HostType(component));
                        break;
                    case "Material":
                        bundle.assets.Add(new Material { name = words[1], shader = new Shader { name = rest } });
                        break;
                    case "FamilyDirectorCardCategorySelection":
                        var family = ScriptableObject.CreateInstance<RoR2.FamilyDirectorCardCategorySelection>();
                        family.name = words[1];
                        family.categories = words.Skip(2).Select(c => new RoR2.DirectorCardCategorySelection.Category { name = c, cards = new RoR2.DirectorCard[0] }).ToArray();
                        bundle.assets.Add(family);
                        break;
                    default:
                        var blank = (Object)Activator.CreateInstance(HostType(words[0]));
                        blank.name = words[1];
                        bundle.assets.Add(blank);
                        break;
                }
            }
            // Each ChildLocator here is filled with every descendant, keyed by its name; the
            // game's locators keep the pairs saved in the prefab.
            foreach (RoR2.ChildLocator locator in objects.Values.SelectMany(o => o.GetComponents<RoR2.ChildLocator>()))
                locator.transformPairs = locator.gameObject.GetComponentsInChildren<Transform>().Skip(1)
                    .Select(t => new RoR2.ChildLocator.NameTransformPair { name = t.gameObject.name, transform = t }).ToArray();
            return bundle;
        }

        static Type HostType(string name) => typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType("RoR2." + name);

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();
    }
}
