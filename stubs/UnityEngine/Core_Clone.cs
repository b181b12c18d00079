// Stand-in for the UnityEngine engine: Instantiate's copy of a GameObject tree. Components get their serialized
// fields (public or [SerializeField]; every field for the engine's own components) and references inside the tree point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class ObjectCloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The copy is built inactive (no Awake) and with every field filled before the caller activates it.
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Build(src, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
                for (Type k = from.GetType(); k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                    CopyFields(from, to, k, map, 0, EngineSide(k));
            }
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            if (parent == null) g.self = false;
            else { g.transform.parentT = parent; parent.children.Add(g.transform); g.self = src.self; }
            g.transform.CopyFrom(src.transform);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = g.Create(c.GetType());
                    map[c] = copy;
                    pairs.Add((c, copy));
                }
            foreach (Transform child in src.transform.children) Build(child.gameObject, g.transform, map, pairs);
            return g;
        }

        // Instantiate of a plain asset (Material, Mesh, ...): a member-wise copy that shares no collection with the original.
        internal static Object CopyAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            var none = new Dictionary<Object, Object>();
            for (Type k = original.GetType(); k != typeof(Object); k = k.BaseType)
                foreach (var f in k.GetFields(Fields))
                    if (f.GetValue(copy) is IEnumerable e && !(e is string)) f.SetValue(copy, Copy(e, none, 0));
            return copy;
        }

        // As the engine's serializer does for a new component: a serialized field left null gets its
        // empty value (a string "", an empty array or List, a new curve or [Serializable] object).
        internal static void InitSerialized(object o, int depth = 0)
        {
            for (Type k = o.GetType(); k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type t = f.FieldType;
                    if (f.GetValue(o) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t) || !(Serialized(t) || t == typeof(AnimationCurve))) continue;
                    try
                    {
                        object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                            : t.IsGenericType || t == typeof(AnimationCurve) ? Activator.CreateInstance(t)
                            : depth < 7 && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
                        if (v == null) continue;
                        if (!t.IsGenericType && !t.IsArray && t != typeof(string) && t != typeof(AnimationCurve)) InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                    catch (Exception) { }
                }
        }

        internal static bool EngineSide(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Libraries";

        static void CopyFields(object from, object to, Type declaring, Dictionary<Object, Object> map, int depth, bool all)
        {
            foreach (var f in declaring.GetFields(Fields))
            {
                if (!all && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                if (!Serialized(f.FieldType) && !(all && f.FieldType.IsGenericType && f.FieldType.Namespace == "System.Collections.Generic")) continue;
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as an array or List of Lists pass this test whenever their
            // innermost element type does, so they get copied, unlike Unity, whose serializer
            // skips such fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
            // Any struct outside the System namespaces counts as serialized here, with or without
            // [Serializable], unlike Unity, which serializes a custom struct only when it carries
            // that attribute.
            return t.IsValueType || (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Copy(x, map, depth));
                    return list;
            }
            Type t = v.GetType();
            if (v is IEnumerable && t.IsGenericType && t.Namespace == "System.Collections.Generic")
                try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; }
            // A struct is returned as it is, so Object references inside it keep pointing into the
            // original tree, unlike Unity, which remaps them to the copy.
            if (t.IsValueType) return v;
            if (depth >= 10) return null;
            // The copy takes the value's runtime class, so a subclass instance stays a subclass,
            // unlike Unity, which without [SerializeReference] rebuilds the field as its declared
            // type.
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType) CopyFields(v, n, k, map, depth + 1, false);
            return n;
        }
    }
}
