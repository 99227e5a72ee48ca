// Stand-in for Unity's Object.Instantiate (Unity engine object model): clones a hierarchy field by field, pointing internal references at the copies.
//
// What a clone gets, per instance field of each component (whole type chain, any accessibility):
//  - numbers, enums, strings, plain structs: copied;
//  - UnityEngine.Object references: to the copy if the object is inside the cloned hierarchy, else the same object;
//  - arrays, List<T>, Dictionary<K,V>, HashSet<T>: the clone's own collection, elements treated the same way;
//  - delegates: kept, re-bound to the copy when their target is inside the hierarchy;
//  - [Serializable] classes and classes of the stand-in assembly: the clone's own copy (shared ones stay shared);
//  - anything else (game classes that are not [Serializable], other collections): not copied, the clone keeps what
//    its constructor and field initialisers made, as Unity does for fields it does not serialize.
// Then OnStubAwake runs on each new component, then Awake/OnEnable if the clone is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Stubs;

namespace UnityEngine
{
    internal static class Cloner
    {
        // Fields of these types are the engine's own bookkeeping and are never copied.
        static readonly HashSet<Type> engineTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
            typeof(GameObject), typeof(ScriptableObject), typeof(object), typeof(ValueType),
        };

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainStructCache = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, placed, position, rotation, map);
                case Component c:
                    CloneHierarchy(c.go, parent, placed, position, rotation, map);
                    return (Object)map[c];
                default:
                    return CloneAsset(original, map);
            }
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, bool placed, Vector3 position, Quaternion rotation,
            Dictionary<object, object> map)
        {
            var pairs = new List<(Component src, Component dst)>();
            var created = new List<GameObject>();
            var root = CloneObject(src, map, pairs, created);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, map);

            var t = root.tf;
            if (parent != null)
            {
                t.parentTf = parent;
                parent.children.Add(t);
            }
            else
            {
                t.localPos = src.tf.position;
                t.localRot = src.tf.rotation;
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }

            foreach (var g in created)
            {
                var p = g.tf.parentTf;
                g.activeInTree = g.activeFlag && (p == null || p.go.activeInTree);
                Engine.Register(g);
            }
            foreach (var (_, d) in pairs)
            {
                try { d.OnStubAwake(); }
                catch (Exception e) { Engine.ReportException(e, d.GetType().Name + ".OnStubAwake"); }
            }
            if (!Engine.Building)
                foreach (var g in created)
                    foreach (var c in g.components.ToArray())
                    {
                        if (g.destroyed || !g.activeInTree) break;
                        if (c is MonoBehaviour mb && !mb.destroyed) Engine.Wake(mb);
                        else if (!c.destroyed) c.OnStubActive(true);
                    }
            return root;
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs,
            List<GameObject> created)
        {
            var dst = new GameObject(src.name, src.tf.GetType(), src.activeFlag) { layer = src.layer };
            created.Add(dst);
            map[src] = dst;
            map[src.tf] = dst.tf;
            dst.tf.localPos = src.tf.localPos;
            dst.tf.localRot = src.tf.localRot;
            dst.tf.localScl = src.tf.localScl;
            pairs.Add((src.tf, dst.tf));
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = dst;
                dst.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.tf.children)
            {
                var childCopy = CloneObject(child.go, map, pairs, created);
                childCopy.tf.parentTf = dst.tf;
                dst.tf.children.Add(childCopy.tf);
            }
            return dst;
        }

        static Object CloneAsset(Object original, Dictionary<object, object> map)
        {
            var copy = (Object)NewInstance(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject asset)
            {
                Engine.SendAssetMessage(asset, "Awake");
                Engine.SendAssetMessage(asset, "OnEnable");
            }
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied, private and [NonSerialized] ones included. Unity's
            // Instantiate carries over only serialized fields, so in Unity such fields of a clone
            // start at their initialiser values.
            foreach (var f in Fields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, out var value)) f.SetValue(dst, value);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && !engineTypes.Contains(t); t = t.BaseType) list.AddRange(t.GetFields(flags));
            return fieldCache[type] = list.ToArray();
        }

        // False = a value the clone does not take over (it keeps its own constructor's value).
        static bool TryCopy(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is decimal) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) result = mapped;
                return true;
            }
            if (v is Delegate d)
            {
                // Unity does not serialize plain delegate fields, so its clones start with the
                // initialiser value; here the delegate is kept and re-bound.
                result = Rebind(d, map);
                return true;
            }
            // Any struct is taken over, whether or not it is [Serializable]; Unity copies only
            // serializable structs.
            if (t.IsValueType)
            {
                if (!IsPlainStruct(t))
                {
                    foreach (var f in Fields(t))
                        if (TryCopy(f.GetValue(v), map, out var fv)) f.SetValue(v, fv);   // v is already a boxed copy
                }
                return true;
            }
            // An object reached from two fields gives the clone one shared copy; Unity's plain
            // serialization, without SerializeReference, gives each field its own copy.
            if (map.TryGetValue(v, out var seen))
            {
                result = seen;
                return true;
            }
            if (v is Array array)
            {
                var copy = (Array)array.Clone();
                map[v] = copy;
                // Arrays of more than one dimension are cloned shallowly, with their elements
                // shared. Unity does not serialize such arrays, so its clones leave these fields
                // at their initialisers.
                if (array.Rank == 1 && !IsPlainElement(t.GetElementType()))
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyOrShare(array.GetValue(i), map), i);
                result = copy;
                return true;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(t, ((ICollection)v).Count);
                    map[v] = list;
                    foreach (var item in (IList)v) list.Add(CopyOrShare(item, map));
                    result = list;
                    return true;
                }
                // Unity does not serialize dictionaries or hash sets; here the clone gets its own
                // copy of each.
                if (def == typeof(Dictionary<,>))
                {
                    var dict = (IDictionary)Activator.CreateInstance(t);
                    map[v] = dict;
                    foreach (DictionaryEntry e in (IDictionary)v) dict[CopyOrShare(e.Key, map)] = CopyOrShare(e.Value, map);
                    result = dict;
                    return true;
                }
                if (def == typeof(HashSet<>))
                {
                    var set = Activator.CreateInstance(t);
                    var add = t.GetMethod("Add");
                    map[v] = set;
                    foreach (var item in (IEnumerable)v) add.Invoke(set, new[] { CopyOrShare(item, map) });
                    result = set;
                    return true;
                }
            }
            if (IsCopiedClass(t))
            {
                var copy = NewInstance(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                result = copy;
                return true;
            }
            return false;
        }

        static object CopyOrShare(object v, Dictionary<object, object> map) => TryCopy(v, map, out var r) ? r : v;

        static bool IsCopiedClass(Type t)
        {
            if (t.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            if (typeof(YieldInstruction).IsAssignableFrom(t) || typeof(IEnumerator).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly) return true;
            bool system = t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
            return !system && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsPlainElement(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && IsPlainStruct(t));

        // A struct with no reference fields (Vector3, Color...) is copied as it is.
        static bool IsPlainStruct(Type t)
        {
            if (plainStructCache.TryGetValue(t, out var plain)) return plain;
            plainStructCache[t] = true;   // guards against recursion
            plain = true;
            foreach (var f in Fields(t))
            {
                var ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft.IsPointer || ft == typeof(string)) continue;
                if (ft.IsValueType && IsPlainStruct(ft)) continue;
                plain = false;
                break;
            }
            return plainStructCache[t] = plain;
        }

        static object NewInstance(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList();
            if (parts.Length > 1)
            {
                Delegate combined = null;
                foreach (var part in parts) combined = Delegate.Combine(combined, Rebind(part, map));
                return combined;
            }
            if (d.Target is Object o && map.TryGetValue(o, out var target))
            {
                try { return Delegate.CreateDelegate(d.GetType(), target, d.Method); }
                catch (ArgumentException) { }
            }
            return d;
        }
    }
}
