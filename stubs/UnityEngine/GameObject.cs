// Stand-in for Unity's GameObject: name, tag, layer, active state, component list and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true;
        internal bool dontDestroy;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag that is not defined
        /// in its tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Transform t = (Transform)Component.Create(rect ? typeof(RectTransform) : typeof(Transform), this);
            comps.Add(t);
            EngineLoop.RegisterObject(this);
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                    if (!t.gameObject.selfActive) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) { if (now) Life.Activate(this); else Life.Deactivate(this); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWithRect();
                return transform;
            }
            Component c = Component.Create(type, this);
            comps.Add(c);
            EngineLoop.RegisterComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> r = new List<T>(); Collect(this, typeof(T), r); return r.ToArray(); }

        static void Collect<T>(GameObject go, Type type, List<T> into)
        {
            foreach (Component c in go.comps) if (type.IsInstanceOfType(c)) into.Add((T)(object)c);
        }
        static void CollectDeep<T>(GameObject go, Type type, bool inactive, List<T> into)
        {
            if (!inactive && !go.activeInHierarchy) return;
            Collect(go, type, into);
            foreach (Transform ch in go.transform.children.ToArray()) CollectDeep(ch.gameObject, type, inactive, into);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            CollectDeep(this, typeof(T), includeInactive, r);
            return r.Count > 0 ? r[0] : default(T);
        }
    }
}
