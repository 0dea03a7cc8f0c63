// Stand-in for Unity's script lifecycle: messages found by name (Awake, OnEnable, ...) and activation/destroy walks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Life
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static int noWake;
        internal static bool Suspended { get { return EngineLoop.building || noWake > 0; } }

        internal static MethodInfo Find(Type type, string name, bool oneArgAllowed = false)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name, oneArgAllowed), out MethodInfo mi)) return mi;
                for (Type t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == 0 || oneArgAllowed && m.GetParameters().Length == 1))
                        { mi = m; if (m.GetParameters().Length == 0) break; }
                cache[(type, name, oneArgAllowed)] = mi;
                return mi;
            }
        }


        // Calls a message on a script; exceptions are logged as Unity does. IEnumerator results start as coroutines.
        internal static void Call(Component c, string msg)
        {
            if (!(c is MonoBehaviour mb)) return;
            MethodInfo mi = Find(c.GetType(), msg);
            if (mi == null) return;
            object r = Invoke(mi, c, null);
            if (r is IEnumerator e) Coroutines.Start(mb, e, null);
        }

        internal static object Invoke(MethodInfo mi, object target, object[] args)
        {
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            MethodInfo mi = Find(mb.GetType(), name, true);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Invoke(mi, mb, mi.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
        }

        internal static void Wake(Component c)
        {
            if (Suspended || c.destroyed || c.go == null || !c.go.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabledFlag && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (Suspended) return;
            foreach (Component c in go.comps.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
                if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.gameObject.selfActive) Deactivate(ch.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (Suspended) return;
            if (b.enabledFlag) Wake(b);
            else if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            Transform p = go.transform.parentT;
            if (p != null) p.children.Remove(go.transform);
            go.transform.parentT = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
                if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
            }
            foreach (Transform ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
            foreach (Component c in go.comps) c.destroyed = true;
            go.destroyed = true;
            EngineLoop.UnregisterObject(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed || c.go == null) return;
            if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.go.name + "'."); return; }
            if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
            if (c.awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
            c.go.comps.Remove(c);
            c.destroyed = true;
        }
    }
}
