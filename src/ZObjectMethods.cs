/*
 * Extension methods that start ZObject and ZMusic sounds. Each one reports a null object through
 * RunNullStack and returns null. Otherwise it asks ZCore.RunLogic for a source, places that
 * source, unpauses it, and wraps it in a handle from ZPoolManager. If no source comes back, the
 * caller gets null and no handle is taken.
 */
using Selnevex;
using UnityEngine;

public static class ZObjectMethods
{
    #region +++++ Play Methods +++++
    /// <summary>
    /// Calls RunLogic without volume or pitch and places the source at Vector3.zero.
    /// </summary>
    public static ZHandle Play(this ZObject obj)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj);

        if (source != null)
        {
            // Set Position
            source.Position = Vector3.zero;

            // Play Sound
            source.UnPause();
        }
        else { return null; }

        // The handle is taken only after the source is playing.
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// A call with only a Transform binds here rather than to the volume and pitch overload,
    /// because C# prefers the candidate that needs no default arguments.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Transform parent)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj);

        if (source != null)
        {
            // Set Position
            source.Parent = parent;
            // LocalPosition is set after Parent, so zero is relative to the new parent.
            source.LocalPosition = Vector3.zero;

            // Play Sound
            source.UnPause();
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// Reached only when a volume or pitch is passed.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Transform parent, float volume = 1f, float pitch = 1f)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj, volume, pitch);

        if (source != null)
        {
            // Set Position
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;

            // Play Sound
            source.UnPause();
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// Unlike the other parented overloads, this sets Position, not LocalPosition, after parenting.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Transform parent, Vector3 position, float volume = 1f, float pitch = 1f)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj, volume, pitch);

        if (source != null)
        {
            // Set Position
            source.Parent = parent;
            source.Position = position;

            // Play Sound
            source.UnPause();
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// No parent is set, only Position. Dirt uses this form for its clean sound.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Vector3 position, float volume = 1f, float pitch = 1f)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj, volume, pitch);

        if (source != null)
        {
            // Set Position
            source.Position = position;

            // Play Sound
            source.UnPause();
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// No position is set, and the source starts through UnPause2D.
    /// </summary>
    public static ZHandle Play2D(this ZObject obj, float volume = 1f, float pitch = 1f)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj, volume, pitch);

        if (source != null)
        {
            source.UnPause2D();
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    /// <summary>
    /// Placed like the parented Play, but started through UnPauseDelayed with time as its second
    /// argument.
    /// </summary>
    public static ZHandle PlayDelayed(this ZObject obj, Transform parent, float time)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        ZSource source = ZCore.RunLogic(obj);

        if (source != null)
        {
            // Set Position
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;

            // Play Sound
            source.UnPauseDelayed(0f, time);
        }
        else { return null; }

        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);

        return handle;
    }

    public static ZMusicHandle Play(this ZMusic obj, bool beatMatch = false)
    {
        #region --- DEBUG ---
        if (obj == null)
        {
            ZUtils.RunNullStack(2, "ZObject");
            return null;
        }
        #endregion

        // The direct cast throws InvalidCastException if RunLogic returns something other than a
        // ZMusicSource. Null still reaches the check below.
        ZMusicSource source = (ZMusicSource)ZCore.RunLogic(obj);
        if (source != null)
        {
            // Play Sound
            source.UnPause(beatMatch);
        }
        else { return null; }

        // Music uses its own handle type from GetMusicHandle.
        ZMusicHandle handle = ZPoolManager.Instance.GetMusicHandle();
        handle.SetSource(source);

        return handle;
    }
    #endregion
}
