// Host API of the stand-in Unity engine (not Unity's): object registry, activation (Awake/OnEnable/Start/OnDisable), Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Stubs
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // creation order
        internal static readonly List<Component> components = new List<Component>();     // attach order
        static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> lateUpdaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> fixedUpdaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<(UObject obj, double due)> destroyQueue = new List<(UObject, double)>();
        static int componentsVersion;
        static bool listsDirty;

        // While > 0 (a scene or Engine.Build is being built) Awake/OnEnable are held back until the build ends.
        static int buildDepth;

        internal static bool Building => buildDepth > 0;

        // ---- live objects ----

        static readonly Dictionary<Type, (int version, Array items)> liveCache = new Dictionary<Type, (int, Array)>();

        /// <summary>Every live (not destroyed) component of type T (class, base class or interface), on active or
        /// inactive objects, in the order they were attached.</summary>
        public static List<T> Live<T>() where T : class
        {
            if (!liveCache.TryGetValue(typeof(T), out var entry) || entry.version != componentsVersion)
            {
                var found = new List<T>();
                foreach (var c in components)
                    if (!c.destroyed && c is T t) found.Add(t);
                entry = (componentsVersion, found.ToArray());
                liveCache[typeof(T)] = entry;
            }
            return new List<T>((T[])entry.items);
        }

        internal static List<UObject> FindActive(Type type)
        {
            var found = new List<UObject>();
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var go in objects)
                    if (!go.destroyed && go.activeInTree) found.Add(go);
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.go.activeInTree) found.Add(c);
            return found;
        }

        /// <summary>Runs build with Awake/OnEnable held back, then wakes every active object it made, as a scene
        /// load does (so fields can be set with SetField before the game's Awake runs).</summary>
        public static void Build(Action build) => BuildInto(null, build);

        // ---- creation ----

        internal static void CreateGameObject(GameObject go, Type transformType, bool register)
        {
            var tf = (Transform)Activator.CreateInstance(transformType, true);
            tf.go = go;
            go.tf = tf;
            go.components.Add(tf);
            if (register) Register(go);
        }

        // Adds the object and its components to the registry; root objects join the scene being built (or the active one).
        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (go.tf.parentTf == null) go.sceneData = CurrentBuildScene ?? ActiveSceneData;
            foreach (var c in go.components) RegisterComponent(c);
        }

        static void RegisterComponent(Component c)
        {
            components.Add(c);
            componentsVersion++;
            if (c is MonoBehaviour mb)
            {
                mb.messages = MessageTable.For(mb.GetType());
                if (mb.messages.Update != null) updaters.Add(mb);
                if (mb.messages.LateUpdate != null) lateUpdaters.Add(mb);
                if (mb.messages.FixedUpdate != null) fixedUpdaters.Add(mb);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"AddComponent: {type.Name} is not a component type that can be added.");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.tf is RectTransform)) ReplaceTransform(go);
                return go.tf;
            }
            // Only the first type named by each RequireComponent (m_Type0) is added here, while
            // Unity also adds the second and third types the attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && !req.m_Type0.IsAbstract && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {go.name} because such a component is already added to the game object!");
                return null;
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            RegisterComponent(c);
            try { c.OnStubAwake(); }
            catch (Exception e) { ReportException(e, type.Name + ".OnStubAwake"); }
            if (c is MonoBehaviour mb && go.activeInTree && buildDepth == 0) Wake(mb);
            else if (go.activeInTree && buildDepth == 0) c.OnStubActive(true);
            return c;
        }

        static void ReplaceTransform(GameObject go)
        {
            var old = go.tf;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.go = go;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentTf = old.parentTf;
            if (old.parentTf != null) old.parentTf.children[old.parentTf.children.IndexOf(old)] = rt;
            foreach (var child in old.children)
            {
                child.parentTf = rt;
                rt.children.Add(child);
            }
            go.tf = rt;
            go.components[0] = rt;
            old.destroyed = true;
            RegisterComponent(rt);
            listsDirty = true;
        }

        // ---- activation ----

        internal static void RefreshActive(GameObject go)
        {
            var parent = go.tf.parentTf;
            bool now = go.activeFlag && (parent == null || parent.go.activeInTree);
            if (now == go.activeInTree) return;
            var changed = new List<GameObject>();
            SetTreeActive(go, now, changed);
            foreach (var g in changed)
            {
                foreach (var c in g.components.ToArray())
                {
                    if (g.activeInTree != now || g.destroyed) break;
                    if (!(c is MonoBehaviour) && !c.destroyed && (!now || buildDepth == 0)) c.OnStubActive(now);
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (now) { if (buildDepth == 0) Wake(mb); }
                    else Sleep(mb);
                }
            }
        }

        static void SetTreeActive(GameObject go, bool active, List<GameObject> changed)
        {
            go.activeInTree = active;
            changed.Add(go);
            foreach (var child in go.tf.children)
                if (child.go.activeFlag && child.go.activeInTree != active) SetTreeActive(child.go, active, changed);
        }

        // The object is active in the hierarchy: Awake once, then OnEnable if enabled.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, mb.messages.Awake, null);
            }
            if (mb.destroyed || !mb.go.activeInTree) return;
            if (mb.enabled && !mb.enabledState)
            {
                mb.enabledState = true;
                Call(mb, mb.messages.OnEnable, null);
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    pendingStarts.Add(mb);
                }
            }
        }

        // The object left the hierarchy's active part: OnDisable if enabled, and its coroutines stop.
        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, mb.messages.OnDisable, null);
            }
            StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.destroyed || mb.go == null || !mb.awoken || !mb.go.activeInTree) return;
            if (mb.enabled && !mb.enabledState)
            {
                if (buildDepth == 0) Wake(mb);
            }
            else if (!mb.enabled && mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, mb.messages.OnDisable, null);
            }
        }

        static void WakeAll()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInTree) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (go.destroyed || !go.activeInTree) break;
                    if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
                    else if (!c.destroyed) c.OnStubActive(true);
                }
            }
        }

        static void RunStarts()
        {
            if (pendingStarts.Count == 0) return;
            var batch = pendingStarts.ToArray();
            pendingStarts.Clear();
            foreach (var mb in batch)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.enabledState) continue;
                mb.started = true;
                if (Call(mb, mb.messages.Start, null) is System.Collections.IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
        }

        static void Broadcast(List<MonoBehaviour> list, Func<MessageTable, MethodInfo> pick)
        {
            foreach (var mb in list.ToArray())
                if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, pick(mb.messages), null);
        }

        // ---- destruction ----

        internal static void DestroyLater(UObject obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add((obj, Time.timeExact + Math.Max(0f, t)));
        }

        static void ProcessDestroyQueue()
        {
            for (int round = 0; round < 10 && destroyQueue.Count > 0; round++)
            {
                var due = new List<UObject>();
                double now = Time.timeExact;
                destroyQueue.RemoveAll(e =>
                {
                    if (e.due > now + 1e-9) return false;
                    due.Add(e.obj);
                    return true;
                });
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(UObject obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                // Any other object, such as a ScriptableObject, is only flagged as destroyed here,
                // with no OnDisable or OnDestroy call, while Unity sends both of these to a
                // ScriptableObject that is destroyed.
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabledState)
                    {
                        mb.enabledState = false;
                        Call(mb, mb.messages.OnDisable, null);
                    }
            foreach (var g in tree)
            {
                if (g.destroyed) continue;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        StopAllCoroutines(mb);
                        if (mb.awoken) Call(mb, mb.messages.OnDestroy, null);
                    }
            }
            root.tf.parentTf?.children.Remove(root.tf);
            root.tf.parentTf = null;
            foreach (var g in tree)
            {
                if (g.destroyed) continue;
                g.destroyed = true;
                g.activeInTree = false;
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    StubDestroyed(c);
                }
            }
            listsDirty = true;
            componentsVersion++;
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.tf.children) CollectTree(child.go, tree);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Call(mb, mb.messages.OnDisable, null);
                }
                StopAllCoroutines(mb);
                if (mb.awoken && !mb.destroyed) Call(mb, mb.messages.OnDestroy, null);
                StopAllCoroutines(mb);
            }
            if (c.destroyed) return;
            c.go?.components.Remove(c);
            c.destroyed = true;
            StubDestroyed(c);
            listsDirty = true;
            componentsVersion++;
        }

        static void StubDestroyed(Component c)
        {
            try { c.OnStubDestroy(); }
            catch (Exception e) { ReportException(e, $"{c.GetType().Name}.OnStubDestroy"); }
        }

        static void CompactLists()
        {
            if (!listsDirty) return;
            listsDirty = false;
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            updaters.RemoveAll(m => m.destroyed);
            lateUpdaters.RemoveAll(m => m.destroyed);
            fixedUpdaters.RemoveAll(m => m.destroyed);
            coroutines.RemoveAll(r => r.done);
        }

        internal static void KeepOnLoad(UObject target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go is null || go.destroyed) return;
            if (go.tf.parentTf != null)
            {
                if (go.tf.root.go.sceneData != dontDestroyScene)
                    Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneData = dontDestroyScene;
        }
    }
}
