// Host API of the stand-in Unity engine (not Unity's): frame loop, time, input, scenes, field access and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Stubs
{
    public static partial class Engine
    {
        // ---- events for stand-ins and plug-ins ----

        /// <summary>Raised once per frame after Update, before coroutines and LateUpdate, with the scaled deltaTime.</summary>
        public static event Action<float> FrameTick;

        /// <summary>Raised once per fixed step after the FixedUpdate messages, with fixedDeltaTime.</summary>
        public static event Action<float> FixedTick;

        /// <summary>Raised as the very last thing of each Step.</summary>
        public static event Action EndFrame;

        /// <summary>Actions run by Reset() (plug-ins clear their static state here). Kept across resets.</summary>
        public static readonly List<Action> ResetHooks = new List<Action>();

        public static void OnReset(Action a) => ResetHooks.Add(a);

        // ---- what the game did that the host may check ----

        /// <summary>Exceptions thrown by game code called from the engine (caught, printed, counted as Unity does).</summary>
        public static int ExceptionCount { get; set; }
        public static Exception LastException { get; set; }

        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>What Debug.isDebugBuild answers (false, as in a release build).</summary>
        public static bool DebugBuild { get; set; }

        /// <summary>Print Debug.Log/LogWarning/LogError to the console (errors and exceptions always go to stderr).</summary>
        public static bool EchoLogs { get; set; } = true;

        /// <summary>Every Debug message: kind ("Log", "Warning", "Error", "Exception") and text.</summary>
        public static event Action<string, string> Logged;

        public static void SeedRandom(int seed) => UnityEngine.Random.Seed(seed);

        // ---- frame loop ----

        static bool inStep;

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            if (inStep) throw new InvalidOperationException("Engine.Step called from inside a frame.");
            inStep = true;
            try
            {
                ProcessSceneOps();
                Input.BeginFrame();
                Time.Advance(dt);
                RunStarts();
                RunFixedSteps();
                RunStarts();
                Broadcast(updaters, m => m.Update);
                Raise(FrameTick, Time.deltaTime);
                ResumeCoroutines();
                Broadcast(lateUpdaters, m => m.LateUpdate);
                ResumeEndOfFrame();
                ProcessDestroyQueue();
                CompactLists();
                if (EndFrame != null)
                    foreach (Action a in EndFrame.GetInvocationList()) Guard(a, "EndFrame");
                Input.EndFrame();
            }
            finally
            {
                inStep = false;
            }
        }

        public static void RunSeconds(float seconds, float dt = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        /// <summary>Steps frames until cond() is true (checked before each frame); false if maxSeconds pass first.</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 1f / 60f)
        {
            double elapsed = 0;
            while (true)
            {
                if (cond()) return true;
                if (elapsed >= maxSeconds - 1e-6) return false;
                Step(dt);
                elapsed += dt;
            }
        }

        static double fixedAccumulator;
        const int MaxFixedStepsPerFrame = 8;

        static void RunFixedSteps()
        {
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (fixedAccumulator >= Time.fixedDeltaTime && steps < MaxFixedStepsPerFrame)
            {
                float fdt = Time.fixedDeltaTime;
                fixedAccumulator -= fdt;
                steps++;
                Time.BeginFixed(fdt);
                try
                {
                    Broadcast(fixedUpdaters, m => m.FixedUpdate);
                    Raise(FixedTick, fdt);
                }
                finally
                {
                    Time.EndFixed();
                }
            }
            if (fixedAccumulator >= Time.fixedDeltaTime) fixedAccumulator = 0;
        }

        static void Raise(Action<float> handlers, float value)
        {
            if (handlers == null) return;
            foreach (Action<float> h in handlers.GetInvocationList())
            {
                try { h(value); }
                catch (Exception e) { ReportException(e, h.Method.DeclaringType?.Name + "." + h.Method.Name); }
            }
        }

        static void Guard(Action a, string context)
        {
            try { a(); }
            catch (Exception e) { ReportException(e, context); }
        }

        // ---- reset ----

        /// <summary>Destroys every object (DontDestroyOnLoad ones too), forgets loaded scenes (registered builders stay),
        /// coroutines, pending loads and destroys, input, time, PlayerPrefs, URLs; then runs the reset hooks.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.tf.parentTf == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            updaters.Clear();
            lateUpdaters.Clear();
            fixedUpdaters.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            liveCache.Clear();
            componentsVersion++;
            ResetScenes();
            fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Clear();
            Screen.Reset();
            QualitySettings.Reset();
            Cursor.Reset();
            UnityEngine.Random.Seed(UnityEngine.Random.DefaultSeed);
            OpenedUrls.Clear();
            QuitRequested = false;
            DebugBuild = false;
            ExceptionCount = 0;
            LastException = null;
            printedExceptions.Clear();
            foreach (var hook in ResetHooks.ToArray()) Guard(hook, "reset hook");
        }

        // ---- input (host side) ----

        /// <summary>Key is down on the next frame and held until ReleaseKey.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key, tap: false);

        public static void ReleaseKey(KeyCode key) => Input.Release(key);

        /// <summary>Key is down (and held) during the next frame only, released after it.</summary>
        public static void TapKey(KeyCode key) => Input.Press(key, tap: true);

        /// <summary>Presses (true) or releases (false) mouse button 0, 1 or 2.</summary>
        public static void MouseButton(int button, bool down)
        {
            if (down) Input.Press(KeyCode.Mouse0 + button, tap: false);
            else Input.Release(KeyCode.Mouse0 + button);
        }

        public static Vector3 MousePosition { get; set; }

        // ---- serialized fields ----

        /// <summary>Sets an instance field (any accessibility, searched through the base types; auto-property backing
        /// fields too) or, when target is a Type, a static field. Numbers, enums, arrays and lists are converted.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            var (field, obj) = FindField(target, fieldName);
            field.SetValue(obj, Coerce(value, field.FieldType));
        }

        public static T GetField<T>(object target, string fieldName)
        {
            var (field, obj) = FindField(target, fieldName);
            return (T)field.GetValue(obj);
        }

        static (FieldInfo, object) FindField(object target, string name)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            bool isStatic = target is Type;
            var type = isStatic ? (Type)target : target.GetType();
            var flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic |
                        (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags) ?? t.GetField("<" + name + ">k__BackingField", flags);
                if (f != null) return (f, isStatic ? null : target);
            }
            throw new MissingFieldException(type.FullName, name);
        }

        static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type.IsArray && value is IEnumerable items)
            {
                var list = new List<object>();
                foreach (var item in items) list.Add(Coerce(item, type.GetElementType()));
                var array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable elements)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in elements) list.Add(Coerce(item, type.GetGenericArguments()[0]));
                return list;
            }
            var implicitOp = type.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, null, new[] { value.GetType() }, null);
            if (implicitOp != null && implicitOp.ReturnType == type) return implicitOp.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new ArgumentException($"Cannot store a {value.GetType().Name} in a field of type {type.Name}.");
        }

        // ---- messages ----

        /// <summary>Sends a message to every MonoBehaviour of an active object (disabled ones too, as Unity does for
        /// physics and animation events): the one-parameter form gets arg, a parameterless form is called without.</summary>
        public static void SendMessageToObject(GameObject go, string method, object arg)
        {
            if (go is null || go.destroyed || !go.activeInTree) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var (withArg, withoutArg) = FindMessage(mb.GetType(), method, typeof(MonoBehaviour));
                object result = null;
                if (withArg != null && (arg == null || withArg.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                    result = Call(mb, withArg, new[] { arg });
                else if (withoutArg != null)
                    result = Call(mb, withoutArg, null);
                if (result is IEnumerator routine && !mb.destroyed) StartCoroutine(mb, routine);   // a message may be a coroutine
            }
        }

        internal static void SendAssetMessage(ScriptableObject asset, string method)
        {
            var m = FindMessage(asset.GetType(), method, typeof(ScriptableObject)).withoutArg;
            if (m != null) Call(asset, m, null);
        }

        static readonly Dictionary<(Type, string), (MethodInfo withArg, MethodInfo withoutArg)> messageCache =
            new Dictionary<(Type, string), (MethodInfo, MethodInfo)>();

        // First declaration by name on the runtime type, then its base types (any accessibility), as Unity.
        static (MethodInfo withArg, MethodInfo withoutArg) FindMessage(Type type, string name, Type stopAt)
        {
            if (messageCache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo one = null, none = null;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && t != stopAt; t = t.BaseType)
            {
                bool declared = false;
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    declared = true;
                    int n = m.GetParameters().Length;
                    if (n == 0) none ??= m;
                    else if (n == 1) one ??= m;
                }
                if (declared) break;
            }
            messageCache[(type, name)] = (one, none);
            return (one, none);
        }

        /// <summary>The parameterless engine messages of one MonoBehaviour type.</summary>
        internal sealed class MessageTable
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;

            static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();

            public static MessageTable For(Type type)
            {
                if (tables.TryGetValue(type, out var table)) return table;
                MethodInfo Find(string n) => FindMessage(type, n, typeof(MonoBehaviour)).withoutArg;
                table = new MessageTable
                {
                    Awake = Find("Awake"), OnEnable = Find("OnEnable"), Start = Find("Start"),
                    FixedUpdate = Find("FixedUpdate"), Update = Find("Update"), LateUpdate = Find("LateUpdate"),
                    OnDisable = Find("OnDisable"), OnDestroy = Find("OnDestroy"),
                };
                tables[type] = table;
                return table;
            }
        }

        // Calls a game method; an exception is printed and counted, and the engine carries on (as Unity).
        internal static object Call(UObject target, MethodInfo method, object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                ReportException(e, $"{method.DeclaringType?.Name}.{method.Name} on '{SafeName(target)}'");
                return null;
            }
        }

        static string SafeName(UObject o)
        {
            try { return o.name; } catch { return "?"; }
        }

        // Exceptions already printed, by where they were thrown: like a console's collapse, a repeat is counted, not printed.
        static readonly HashSet<string> printedExceptions = new HashSet<string>();

        internal static void ReportException(Exception e, string context)
        {
            ExceptionCount++;
            LastException = e;
            if (printedExceptions.Add(context + e.GetType() + e.TargetSite)) Debug.LogException(e, context);
        }

        internal static void Log(string kind, string text)
        {
            Logged?.Invoke(kind, text);
            if (kind == "Log")
            {
                if (EchoLogs) Console.Out.WriteLine(text);
            }
            else if (EchoLogs || kind == "Exception" || kind == "Error")
            {
                Console.Error.WriteLine(kind == "Exception" ? text : kind + ": " + text);
            }
        }
    }
}
