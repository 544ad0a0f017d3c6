// Stand-in for Unity: objects, components and game objects, written from what the game's
// scripts call. Not Unity's code; it keeps Unity's rules that the scripts rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal volatile bool m_destroyed;
        private string m_name = "";

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (isNull(a) || isNull(b))
                return isNull(a) && isNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !isNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && isNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
                return go.Clone();
            if (original is Component c)
            {
                var clone = c.gameObject.Clone();
                int index = c.gameObject.m_components.IndexOf(c);
                return clone.m_components[index];
            }
            throw new ArgumentException("Cannot instantiate " + original);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (!isNull(obj))
                EngineHost.ScheduleDestroy(obj, delay);
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        public static T[] FindObjectsOfType<T>()
        {
            var found = new List<T>();
            foreach (var go in EngineHost.SceneObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var c in go.m_components)
                    if (c is T t && !c.m_destroyed)
                        found.Add(t);
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>()
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string method, object value = null)
        {
            m_gameObject.SendMessage(method, value);
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform here destroys its whole game object, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (this is Transform)
            {
                m_gameObject.DestroyNow();
                return;
            }
            m_gameObject.m_components.Remove(this);
            if (this is MonoBehaviour mb && mb.m_awoken)
                mb.CallMessage("OnDestroy");
            m_destroyed = true;
        }
    }

    /// <summary>
    /// Behaviour has no enabled flag in this stub, unlike Unity's, so a script can only be switched
    /// off together with its game object.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods =
            new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name, argCount), out var cached))
                    return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                            BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                }
                s_methods[(type, name, argCount)] = found;
                return found;
            }
        }

        // Calls a message method by name whatever its access; an exception is logged, as in Unity.
        internal bool CallMessage(string name, params object[] args)
        {
            var method = FindMethod(GetType(), name, args.Length);
            if (method == null)
                return false;
            try
            {
                var parameters = method.GetParameters();
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] is string s && parameters[i].ParameterType != typeof(string))
                        args[i] = Convert.ChangeType(s, parameters[i].ParameterType,
                            System.Globalization.CultureInfo.InvariantCulture);
                }
                method.Invoke(this, args);
            }
            catch (Exception e)
            {
                Debug.LogError((e is TargetInvocationException && e.InnerException != null
                    ? e.InnerException : e).ToString());
            }
            return true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_active = true;
        internal bool m_inScene;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_inScene = !EngineHost.BuildingPrefab;
            // Every new object gets a RectTransform here, whereas Unity gives a plain Transform to
            // an object not made for UI.
            addComponent(new RectTransform());
            if (m_inScene)
                EngineHost.SceneObjects.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_active)
                        return false;
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            // Only activation does anything beyond setting the flag, by waking scripts not yet
            // awoken; Unity also sends OnEnable and OnDisable, which this stub never sends.
            m_active = value;
            if (value)
                EngineHost.AwakeHierarchy(this);
        }

        void addComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            addComponent(c);
            if (c is MonoBehaviour mb)
                EngineHost.AwakeIfReady(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            collect(found, includeInactive);
            return found.ToArray();
        }

        void collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed)
                    found.Add(t);
            foreach (var child in transform.m_children)
                child.gameObject.collect(found, includeInactive);
        }

        public void SendMessage(string method, object value = null)
        {
            bool received = false;
            foreach (var mb in m_components.OfType<MonoBehaviour>().ToList())
            {
                received |= value == null ? mb.CallMessage(method) : mb.CallMessage(method, value);
            }
            if (!received)
                Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            foreach (var go in EngineHost.SceneObjects)
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                var t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.gameObject.name == path[i];
                }
                if (match)
                    return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            foreach (var child in transform.m_children.ToList())
                child.gameObject.DestroyNow();
            foreach (var mb in m_components.OfType<MonoBehaviour>())
                if (mb.m_awoken)
                    mb.CallMessage("OnDestroy");
            foreach (var c in m_components)
                c.m_destroyed = true;
            transform.SetParent(null);
            m_destroyed = true;
            EngineHost.SceneObjects.Remove(this);
        }

        // Copies the hierarchy: new components (so field initialisers run), public fields copied,
        // references inside the hierarchy pointed at the copies; then Awake on the copies.
        internal GameObject Clone()
        {
            var map = new Dictionary<Object, Object>();
            var copy = cloneNode(map, null);
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                // Only public instance fields are copied here; Unity's Instantiate also copies
                // private fields marked SerializeField and skips public fields it cannot serialise
                // or that are marked NonSerialized.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    var value = field.GetValue(pair.Key);
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                        value = mapped;
                    field.SetValue(pair.Value, value);
                }
            }
            copy.name = name + "(Clone)";
            EngineHost.AwakeHierarchy(copy);
            return copy;
        }

        GameObject cloneNode(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, m_active = m_active };
            map[this] = copy;
            var t = copy.transform;
            t.SetParent(parent, false);
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            ((RectTransform)t).pivot = ((RectTransform)transform).pivot;
            map[transform] = t;
            foreach (var c in m_components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.addComponent(cc);
                map[c] = cc;
            }
            foreach (var child in transform.m_children)
                child.gameObject.cloneNode(map, t);
            return copy;
        }
    }
}
