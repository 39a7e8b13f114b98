// Stand-in for the Unity engine (not the engine itself): objects, components and the
// hierarchy, as plain as the scripts allow. The host (example/) builds scenes with these.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && !this; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be passed here: a component makes this cast throw
            // InvalidCastException, whereas Unity clones the component's whole GameObject.
            var go = (GameObject)original;
            return Instantiate(original, go.transform.position, go.transform.rotation);
        }

        // Copies a GameObject with its children and components (field values copied).
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = ((GameObject)original).Copy(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake();
            return copy;
        }

        /// <summary>
        /// Destruction happens at once in this stub: children go first, then the object is
        /// unparented and removed from Engine.objects before the call returns. Unity instead delays
        /// destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                go.transform.parent = null;
                foreach (var c in go.components) c.destroyed = true;
                Engine.objects.Remove(go);
            }
            o.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        bool active = true;
        internal bool asset;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            foreach (var t in components) AddComponent(t);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes here; unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        // Calls the public method on this object's behaviours; one returning IEnumerator runs
        // as a coroutine.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = Engine.FindMethod(b.GetType(), methodName, value == null ? 0 : 1)
                    ?? Engine.FindMethod(b.GetType(), methodName, 0);
                if (m == null) continue;
                var args = m.GetParameters().Select(p => Convert.ChangeType(value, p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (m.Invoke(b, args) is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone is shallow, so list and array fields of a copied component stay
                // shared with the original. Unity gives the clone its own copies of serialized
                // fields.
                var clone = (Component)c.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                copy.components.Add(clone);
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody2D rigidbody2D { get { return gameObject.rigidbody2D; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Camera camera { get { return gameObject.camera; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        internal Object Clone() { return (Object)MemberwiseClone(); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
            }
        }

        // A child follows its parent's position; rotation and scale stay the object's own.
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        /// <summary>
        /// Only a direct child's exact name matches here; Unity also accepts paths separated by
        /// '/'.
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), 1); }
        public void Rotate(Vector3 axis, float angle)
        {
            rotation.eulerAngles = rotation.eulerAngles + axis * angle;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (routine.MoveNext()) Engine.coroutines.Add(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public sealed class WaitForEndOfFrame { }
}
