// Stand-in for Unity's serializer as used by Instantiate and scene loading: serialized-field rules, deep copy with
// reference remapping inside the copied hierarchy, and serialized defaults for null fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Unity's serializer stops at a depth of 10; here nesting from depth 7 on is left as it is
        /// in FillValue and becomes null in Copy.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        internal static bool IsSerializableClass(Type t)
        {
            // Only [Serializable] classes from the same assembly as Object count here, whereas
            // Unity also serializes them from other assemblies.
            return !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum && t.Assembly == typeof(Object).Assembly
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (IsElement(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            return IsList(t) && IsElement(t.GetGenericArguments()[0]);
        }

        // Fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized]; the engine
        // stand-in's own components serialize their private state too (as Unity's built-in components do).
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !IsEngineType(t)) continue;
                        if (IsSerializableType(f.FieldType)) list.Add(f);
                    }
                fs = list.ToArray();
                fieldCache[type] = fs;
                return fs;
            }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Serialized defaults in place: null strings, arrays, lists and [Serializable] class fields become "", empty, empty, new.
        internal static void Fill(Component c)
        {
            if (c is Transform) return;
            foreach (FieldInfo f in Fields(c.GetType())) f.SetValue(c, FillValue(f.GetValue(c), f.FieldType, 0));
        }

        static object FillValue(object v, Type t, int depth)
        {
            if (t == typeof(string)) return v ?? "";
            if (t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return v;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (v == null) return Array.CreateInstance(et, 0);
                Array a = (Array)v;
                if (!IsElement(et) || et.IsPrimitive || et.IsEnum || typeof(Object).IsAssignableFrom(et)) return v;
                for (int i = 0; i < a.Length; i++) a.SetValue(FillValue(a.GetValue(i), et, depth + 1), i);
                return v;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                if (v == null) return Activator.CreateInstance(t);
                IList l = (IList)v;
                if (et == typeof(string) || IsSerializableClass(et))
                    for (int i = 0; i < l.Count; i++) l[i] = FillValue(l[i], et, depth + 1);
                return v;
            }
            if (depth >= MaxDepth) return v;
            if (v == null) v = New(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(v, FillValue(f.GetValue(v), f.FieldType, depth + 1));
            return v;
        }

        // Deep copy by serialized fields; UnityEngine.Object references found in map are replaced by their copies.
        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (t == typeof(string)) return v ?? "";
            if (t.IsPrimitive || t.IsEnum) return v;
            if (typeof(Object).IsAssignableFrom(t))
                return v != null && map.TryGetValue((Object)v, out Object m) ? m : v;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array src = (Array)v;
                Array a = Array.CreateInstance(et, src == null ? 0 : src.Length);
                for (int i = 0; i < a.Length; i++) a.SetValue(Copy(src.GetValue(i), et, map, depth + 1), i);
                return a;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(t);
                if (v != null) foreach (object o in (IList)v) l.Add(Copy(o, et, map, depth + 1));
                return l;
            }
            if (depth >= MaxDepth) return null;
            object n = New(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(n, Copy(f.GetValue(v ?? n), f.FieldType, map, depth + 1));
            return n;
        }

        internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object o = original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root;
            Life.noWake++;
            try
            {
                root = CopyTree(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach ((Component s, Component d) in pairs)
                    foreach (FieldInfo f in Fields(s.GetType())) f.SetValue(d, Copy(f.GetValue(s), f.FieldType, map, 0));
                Transform rt = root.transform;
                if (!(hasParent && parent != null) || worldStays) { rt.lp = src.transform.position; rt.lr = src.transform.rotation; }
                if (hasParent && parent != null) rt.SetParent(parent, worldStays);
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            }
            finally { Life.noWake--; }
            if (root.activeInHierarchy) Life.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform);
            go.tag = src.tag;
            go.selfActive = src.selfActive;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                Component d = Component.Create(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)d).enabledFlag = b.enabledFlag;
                go.comps.Add(d);
                EngineLoop.RegisterComponent(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform ch in src.transform.children)
            {
                GameObject cc = CopyTree(ch.gameObject, map, pairs);
                cc.transform.Attach(go.transform, -1);
            }
            return go;
        }
    }
}
