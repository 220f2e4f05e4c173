// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour and the message calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal bool m_Active = true;
        [NonSerialized] internal readonly RectTransform tr;

        public GameObject(string name)
        {
            this.name = name;
            tr = new RectTransform();
            tr.go = this;
            comps.Add(tr);
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return m_Active && !destroyed && (tr.m_Parent == null || tr.m_Parent.go.activeInHierarchy); } }

        public static GameObject Find(string name)
        {
            // Matches the exact name only, unlike Unity, which also accepts a path with slashes.
            foreach (var g in EngineLoop.objects)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in comps)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        /// <summary>
        /// Does not check active state, unlike Unity, whose default skips components on inactive
        /// objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.m_Parent)
                foreach (var c in t.go.comps)
                    if (!c.destroyed && c is T found) return found;
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Lifecycle.Changed(this, was);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, isOn, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        internal virtual bool IsEnabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go == null || !go.activeInHierarchy || !awoken) return;
                if (value) Lifecycle.Enable(this);
                else Lifecycle.Disable(this);
            }
        }

        internal override bool IsEnabled { get { return m_Enabled; } }
    }

    public sealed class Coroutine
    {
        internal Coroutine() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<IEnumerator> routines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Runs the first step even on an inactive object, unlike Unity, which refuses to start
            // a coroutine there and logs an error.
            if (routine.MoveNext()) routines.Add(routine);
            return new Coroutine();
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return cache[(type, name)] = m;
        }

        internal static void Send(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, c); }
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.IsEnabled && !c.destroyed && c.go.activeInHierarchy) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c.isOn) return;
            c.isOn = true;
            Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.isOn) return;
            c.isOn = false;
            Send(c, "OnDisable");
        }

        internal static void Changed(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.m_Active && g.activeInHierarchy) Activate(ch.go);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                (c as MonoBehaviour)?.routines.Clear();
                Disable(c);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.m_Active) Deactivate(ch.go);
        }
    }
}
