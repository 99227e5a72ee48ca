// Stand-in for Unity's coroutine yield types (YieldInstruction, WaitForSeconds, WaitUntil, Coroutine, AsyncOperation...): the engine's scheduler reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;   // scaled time

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly double start = Time.realtimeExact;

        public WaitForSecondsRealtime(float time) => waitTime = time;

        public override bool keepWaiting => Time.realtimeExact + 1e-7 < start + waitTime;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Time, EndOfFrame, Custom, Other, Async }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal object yielded;
        internal int frame;
        internal double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }
    }

    // Scene loads and unloads, asset-bundle requests: isDone turns true on a later frame.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has priority and a completed event, and neither exists here,
        /// so code can only poll isDone or progress.
        /// </summary>
        internal AsyncOperation() { }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
