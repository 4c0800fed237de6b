// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// names, tags, layers, activation, components and the transform hierarchy, run by Engine. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string can be set as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Created(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public bool CompareTag(string t) => tag == t;

        /// <summary>Calls the method on every script of this object that has it.</summary>
        public void SendMessage(string method, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, method, value);
        }

        /// <summary>The first active object of the scene with this name, or with this path from a root.</summary>
        public static GameObject Find(string name) => Engine.Find(name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        internal bool awoken, started;
        internal bool Active => !destroyed && gameObject != null && gameObject.activeInHierarchy && (!(this is Behaviour b) || b.enabled);
        /// <summary>Per-frame work of an engine part (Animator, NavMeshAgent).</summary>
        internal virtual void EngineUpdate() { }
        /// <summary>Copies this engine part's data for Instantiate.</summary>
        internal virtual void CopyFrom(Component source, Func<object, object> map) { Engine.CopyFields(source, this, map, GetType().Assembly == typeof(Component).Assembly); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            // Turning a script off calls nothing here, unlike Unity, which calls OnDisable on it.
            // Turning it on calls OnEnable only once it has been awoken and its object is active
            // in the hierarchy.
            set { if (isEnabled == value) return; isEnabled = value; if (value && awoken && gameObject.activeInHierarchy) Engine.Call(this, "OnEnable"); }
        }
    }

    /// <summary>A running coroutine, as StartCoroutine returns it.</summary>
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal Coroutine waitFor;
        internal int lastFrame = -1;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine();
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        /// <summary>Starts the IEnumerator method of that name, with its one argument where given.</summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
            return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentT;
            // World position and rotation are kept across the change, but localScale stays as it
            // was. Unity's parent setter also adjusts the scale so that the world scale stays the
            // same.
            set
            {
                if (parentT == value) return;
                bool was = gameObject.activeInHierarchy;
                Vector3 wp = position; Quaternion wr = rotation;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = wp; rotation = wr;
                if (gameObject.activeInHierarchy != was) Engine.ActiveChanged(gameObject, was);
            }
        }
        internal void SetParentLocal(Transform p) { parentT = p; p?.children.Add(this); }
        internal void RemoveChild(Transform t) => children.Remove(t);
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void DetachChildren() { foreach (var c in children.ToList()) c.parent = null; }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        Quaternion ParentRotation => parentT == null ? Quaternion.identity : parentT.rotation;
        internal Vector3 LossyScale => parentT == null ? localScale : new Vector3(localScale.x * parentT.LossyScale.x, localScale.y * parentT.LossyScale.y, localScale.z * parentT.LossyScale.z);

        public Vector3 position
        {
            get
            {
                if (parentT == null) return localPosition;
                Vector3 s = parentT.LossyScale;
                return parentT.position + parentT.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
            }
            set
            {
                if (parentT == null) { localPosition = value; return; }
                Vector3 s = parentT.LossyScale;
                Vector3 l = parentT.rotation.Inverse() * (value - parentT.position);
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => ParentRotation * localRotation;
            set => localRotation = ParentRotation.Inverse() * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 euler) => Rotate(euler.x, euler.y, euler.z);
        public void Translate(Vector3 v) => position += rotation * v;
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 target)
        {
            if (target != position) rotation = Quaternion.LookRotation(target - position);
        }

        internal override void CopyFrom(Component source, Func<object, object> map)
        {
            var s = (Transform)source;
            localPosition = s.localPosition; localRotation = s.localRotation; localScale = s.localScale;
        }
    }
}
