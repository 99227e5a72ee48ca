// Stand-in for the LeanTween tweening plug-in: eased tweens of a transform, advanced each frame with scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear = 1,
    easeInQuad = 3,
    easeInOutQuad = 4,
    easeInExpo = 17,
    easeInOutElastic = 31,
}

/// <summary>A running tween; the setters configure it and return it for chaining.</summary>
public class LTDescr
{
    internal GameObject Target;
    internal float Duration;
    internal float Passed;
    internal int Loops = 1;                 // plays left to do, -1 = forever
    internal LeanTweenType Ease = LeanTweenType.linear;
    internal Action OnComplete;
    internal Action<Transform> Begin;              // captures the start values on the first update
    internal Action<Transform, float> Apply;       // applies the eased ratio (0 = start, 1 = end; may overshoot)
    bool begun;

    public LTDescr setOnComplete(Action onComplete) { OnComplete = onComplete; return this; }
    public LTDescr setEase(LeanTweenType easeType) { Ease = easeType; return this; }
    public LTDescr setEaseInQuad() => setEase(LeanTweenType.easeInQuad);
    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
    public LTDescr setEaseInOutElastic() => setEase(LeanTweenType.easeInOutElastic);

    /// <summary>Number of plays (each restarts from the start value); -1 repeats forever.</summary>
    public LTDescr setLoopCount(int loopCount) { Loops = loopCount == 0 ? 1 : loopCount; return this; }

    /// <summary>Advances by dt; returns true when the tween has finished.</summary>
    internal bool Update(float dt)
    {
        var transform = Target.transform;
        if (!begun) { begun = true; Begin(transform); }
        Passed += dt;
        if (Duration > 0f && Passed < Duration) { Apply(transform, Evaluate(Ease, Passed / Duration)); return false; }
        Apply(transform, 1f);
        if (Loops > 0) Loops--;
        if (Loops == 0) return true;
        Passed = Duration > 0f ? Passed % Duration : 0f;
        return false;
    }

    static float Evaluate(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeInOutElastic:
            {
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                const float period = 0.45f, shift = period / 4f;
                float s = 2f * t - 1f;
                float wave = Mathf.Sin((s - shift) * 2f * Mathf.PI / period);
                return s < 0f ? -0.5f * Mathf.Pow(2f, 10f * s) * wave : 0.5f * Mathf.Pow(2f, -10f * s) * wave + 1f;
            }
            default: return t;
        }
    }
}

/// <summary>Starts tweens on a GameObject's transform. Tweens of destroyed objects are dropped.</summary>
public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static bool hooked;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default;
        return Add(gameObject, time, t => from = t.localScale, (t, r) => t.localScale = Lerp(from, to, r));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default;
        return Add(gameObject, time, t => from = t.position, (t, r) => t.position = Lerp(from, to, r));
    }

    /// <summary>Moves to where the target transform is on each frame.</summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Vector3 from = default, end = default;
        return Add(gameObject, time, t => { from = t.position; end = to != null ? to.position : from; }, (t, r) =>
        {
            if (to != null) end = to.position;
            t.position = Lerp(from, end, r);
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return Add(gameObject, time, t => from = t.localPosition.y, (t, r) =>
        {
            var p = t.localPosition; p.y = from + (to - from) * r; t.localPosition = p;
        });
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return Add(gameObject, time, t => from = t.localPosition.z, (t, r) =>
        {
            var p = t.localPosition; p.z = from + (to - from) * r; t.localPosition = p;
        });
    }

    /// <summary>Turns local Euler angles to <paramref name="to"/>, each axis the short way round.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default, end = default;
        return Add(gameObject, time, t =>
        {
            from = t.localEulerAngles;
            end = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y),
                from.z + Mathf.DeltaAngle(from.z, to.z));
        }, (t, r) => t.localRotation = Quaternion.Euler(Lerp(from, end, r)));
    }

    /// <summary>Turns the local Y angle to <paramref name="to"/> degrees, counting whole turns (1400 spins ~4 times).</summary>
    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Vector3 from = default;
        return Add(gameObject, time, t => from = t.localEulerAngles,
            (t, r) => t.localRotation = Quaternion.Euler(from.x, from.y + (to - from.y) * r, from.z));
    }

    /// <summary>Turns by <paramref name="add"/> degrees about a local axis.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Quaternion from = default;
        return Add(gameObject, time, t => from = t.localRotation,
            (t, r) => t.localRotation = from * Quaternion.AngleAxis(add * r, axis));
    }

    /// <summary>Stops every tween of the object without calling its completion.</summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => d.Target == gameObject);
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float r) =>
        new Vector3(a.x + (b.x - a.x) * r, a.y + (b.y - a.y) * r, a.z + (b.z - a.z) * r);

    // A missing (null or destroyed) object gives a tween that is dropped on the next frame.
    static LTDescr Add(GameObject target, float time, Action<Transform> begin, Action<Transform, float> apply)
    {
        if (!hooked)
        {
            hooked = true;
            Stubs.Engine.FrameTick += Tick;
            Stubs.Engine.OnReset(tweens.Clear);
        }
        // As the plug-in does, no tween is made for a missing object.
        if (target == null) return null;
        var descr = new LTDescr { Target = target, Duration = time, Begin = begin, Apply = apply };
        tweens.Add(descr);
        return descr;
    }

    static void Tick(float deltaTime)
    {
        foreach (var descr in tweens.ToArray())
        {
            if (!tweens.Contains(descr)) continue;          // cancelled during this tick
            if (descr.Target == null) { tweens.Remove(descr); continue; }
            bool finished;
            try { finished = descr.Update(deltaTime); }
            catch (Exception e) { Stubs.Engine.ReportException(e, "LeanTween update"); finished = true; descr.OnComplete = null; }
            if (!finished) continue;
            tweens.Remove(descr);
            try { descr.OnComplete?.Invoke(); }
            catch (Exception e) { Stubs.Engine.ReportException(e, "LeanTween onComplete"); }
        }
    }
}
