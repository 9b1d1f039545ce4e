// stands in for the Unity engine: objects, components, messages, coroutines and the frame loop
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => b is null ? Gone(a) : a is null ? Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction takes effect at once and sends neither OnDisable nor OnDestroy, and a
        /// destroyed component stays in its object's list. Unity delays destruction to the end of
        /// the frame and sends both.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                gameObject.DestroyAll();
            else if (obj is object)
                obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object => GameObject.Active<T>().FirstOrDefault();

        // calls a private message method such as Awake, found on the type or its bases
        internal static void Send(object target, string message)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    ((Action)Delegate.CreateDelegate(typeof(Action), target, method))();
                    return;
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(require.type.IsInstanceOfType))
                    AddComponent(require.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
                Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            components.OfType<T>().Concat(transform.children.Where(c => includeInactive || c.gameObject.activeSelf)
                .SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
                Propagate(value);
        }

        void Propagate(bool on)
        {
            foreach (var component in components.ToList())
            {
                if (on)
                    Wake(component);
                else if (component is Behaviour behaviour && behaviour.on)
                {
                    behaviour.on = false;
                    (behaviour as MonoBehaviour)?.coroutines.Clear();
                    Send(behaviour, "OnDisable");
                }
            }
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Propagate(on);
        }

        static void Wake(Component component)
        {
            if (component is not Behaviour behaviour)
                return;
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                Send(behaviour, "Awake");
            }
            if (!behaviour.on && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.on = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal void DestroyAll()
        {
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyAll();
            transform.parent = null;
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            all.Remove(this);
        }

        internal static List<T> Active<T>() => all.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToList();

        // one frame of the player loop: Start before the first Update, then Update, then the coroutines
        internal static void Frame()
        {
            var behaviours = Active<MonoBehaviour>();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.on))
                Send(behaviour, "Update");
            foreach (var behaviour in behaviours)
                behaviour.RunCoroutines();
        }

        internal static void Quit()
        {
            // Objects are torn down without OnDisable or OnDestroy, which Unity sends on quit.
            foreach (var behaviour in Active<MonoBehaviour>())
                Send(behaviour, "OnApplicationQuit");
            foreach (var gameObject in all.ToList())
                gameObject.DestroyAll();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();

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

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
    }

    public class Behaviour : Component
    {
        internal bool awake, on;
        /// <summary>
        /// The value is only stored: setting it false neither stops Update nor sends OnDisable,
        /// both of which Unity does.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            if (coroutine.Step())
                coroutines.Add(coroutine);
            return coroutine;
        }

        internal void RunCoroutines()
        {
            foreach (var coroutine in coroutines.ToList())
                if (DateTime.Now >= coroutine.resumeAt && !coroutine.Step())
                    coroutines.Remove(coroutine);
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal DateTime resumeAt;

        // runs to the next yield; false when the routine has ended
        internal bool Step()
        {
            if (!routine.MoveNext())
                return false;
            // Waits use the wall clock rather than scaled game time. Any other yielded value, a
            // nested Coroutine included, resumes on the next frame, while Unity waits for the
            // nested one to end.
            resumeAt = routine.Current is WaitForSeconds wait ? DateTime.Now.AddSeconds(wait.seconds) : DateTime.MinValue;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
        public RuntimeInitializeLoadType loadType { get; }
    }
}
