// Host API of the stand-in Unity engine (not Unity's): the coroutine scheduler behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    public static partial class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (owner.destroyed || owner.go == null || !owner.go.activeInTree)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            (owner.routines ??= new List<Coroutine>()).Add(co);
            coroutines.Add(co);
            Advance(co);   // the first step runs now, as in Unity
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null || owner.routines == null) return;
            foreach (var co in owner.routines.ToArray())
                if (co.root == routine) Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner) Finish(routine);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            if (owner.routines == null) return;
            foreach (var co in owner.routines.ToArray()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            co.owner.routines?.Remove(co);
        }

        // Runs the coroutine until its next yield, then records what it waits for.
        static void Advance(Coroutine co)
        {
            co.wait = Coroutine.Wait.None;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e, $"coroutine of {co.owner.GetType().Name} on '{SafeName(co.owner)}'");
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                co.yielded = top.Current;
                co.frame = Time.frameCount;
                switch (co.yielded)
                {
                    case null:
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Time;
                        co.resumeAt = Time.timeExact + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case CustomYieldInstruction _:
                        co.wait = Coroutine.Wait.Custom;
                        return;
                    case Coroutine _:
                        co.wait = Coroutine.Wait.Other;
                        return;
                    case AsyncOperation _:
                        co.wait = Coroutine.Wait.Async;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);   // runs to completion before the outer one resumes
                        continue;
                    // Any other yielded value only waits for the next frame here. This includes a
                    // WaitForFixedUpdate, which Unity resumes after the next physics step instead.
                    default:
                        co.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.done || co.frame >= Time.frameCount) return false;
            switch (co.wait)
            {
                case Coroutine.Wait.NextFrame: return true;
                case Coroutine.Wait.Time: return Time.timeExact + 1e-7 >= co.resumeAt;
                case Coroutine.Wait.Custom:
                    try { return !((CustomYieldInstruction)co.yielded).keepWaiting; }
                    catch (Exception e)
                    {
                        ReportException(e, $"yield instruction of {co.owner.GetType().Name}");
                        Finish(co);
                        return false;
                    }
                case Coroutine.Wait.Other: return ((Coroutine)co.yielded).done;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.yielded).isDone;
                default: return false;
            }
        }

        static void ResumeCoroutines()
        {
            var ready = new List<Coroutine>();
            foreach (var co in coroutines)
                if (Ready(co)) ready.Add(co);
            foreach (var co in ready)
                if (!co.done) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }

        static void ResumeEndOfFrame()
        {
            var ready = new List<Coroutine>();
            foreach (var co in coroutines)
                if (!co.done && co.wait == Coroutine.Wait.EndOfFrame) ready.Add(co);
            foreach (var co in ready)
                if (!co.done) Advance(co);
        }
    }
}
