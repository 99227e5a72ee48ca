// Stand-in for the MEC coroutine plug-in: runs IEnumerator<float> coroutines once per frame, apart from any GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>Identifies a coroutine started by <see cref="Timing.RunCoroutine"/>.</summary>
    public struct CoroutineHandle
    {
        internal readonly int Id;
        internal CoroutineHandle(int id) { Id = id; }
    }

    /// <summary>
    /// Coroutines yield the time (scaled <see cref="Time.time"/>) at which they want to resume; a value not in the
    /// future (e.g. <c>yield return 0</c>) resumes on the next frame. The first step runs inside RunCoroutine.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public float ResumeAt;
            public int WaitingFor;      // id of a coroutine this one waits on, 0 when none
            public int LastFrame = -1;  // frame of the last step: a coroutine steps at most once per frame
        }

        static readonly List<Routine> running = new List<Routine>();
        static Routine current;
        static int lastId;
        static bool hooked;

        static float LocalTime => Time.time;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return default;
            Hook();
            var routine = new Routine { Id = ++lastId, Body = coroutine };
            running.Add(routine);
            Advance(routine);
            return new CoroutineHandle(routine.Id);
        }

        /// <summary>Yield this to resume once <paramref name="waitTime"/> seconds of scaled time have passed.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        /// <summary>Yield this to resume once the other coroutine has finished (next frame if it already has).</summary>
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (current == null || !IsRunning(otherCoroutine.Id)) return 0f;
            current.WaitingFor = otherCoroutine.Id;
            return float.NaN;
        }

        static bool IsRunning(int id) => id != 0 && running.Exists(r => r.Id == id);

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Stubs.Engine.FrameTick += _ => Tick();
            Stubs.Engine.OnReset(() => { running.Clear(); current = null; });
        }

        static void Tick()
        {
            foreach (var routine in running.ToArray())
            {
                if (!running.Contains(routine)) continue;
                if (routine.WaitingFor != 0)
                {
                    if (IsRunning(routine.WaitingFor)) continue;
                    routine.WaitingFor = 0;
                }
                else if (LocalTime < routine.ResumeAt) continue;
                Advance(routine);
            }
        }

        static void Advance(Routine routine)
        {
            if (routine.LastFrame == Time.frameCount) return;
            routine.LastFrame = Time.frameCount;
            var outer = current;
            current = routine;
            bool more;
            try { more = routine.Body.MoveNext(); }
            catch (Exception e)
            {
                Stubs.Engine.ReportException(e, "MEC coroutine");   // the coroutine stops, as in the plug-in
                more = false;
            }
            finally { current = outer; }

            if (!more) { running.Remove(routine); return; }
            float next = routine.Body.Current;
            if (!float.IsNaN(next)) { routine.ResumeAt = next; routine.WaitingFor = 0; }
        }
    }
}
