// Stand-in for the game engine: objects, components and scripts, only as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? ReferenceEquals(this, o) : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Host.Clone(original);

        public static void DontDestroyOnLoad(Object target)
        {
            // Unlike the engine, which keeps only root objects and warns for a child, this stub
            // climbs to the root and keeps that whole tree.
            var go = target is Component c ? c.gameObject : (GameObject)target;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }

        public static void DestroyImmediate(Object obj)
        {
            // Given a component, this destroys its whole game object, whereas the engine's
            // DestroyImmediate removes only that component.
            Host.Destroy(obj is Component c ? c.gameObject : (GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// A plain field that takes any string, whereas the engine throws when a tag that is not
        /// defined is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, keep;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = activeInHierarchy;
            active = value;
            Host.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            transform.Collect(found);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        // What the engine itself does when the component's object becomes active.
        internal virtual void OnActivated() { }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        /// <summary>
        /// Setting this only stores the flag; the engine would also call OnEnable or OnDisable on
        /// an active script.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;
        [NonSerialized] internal List<Coroutine> routines;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal int stamp;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
