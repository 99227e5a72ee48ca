using System;
using Selnevex;
using UnityEngine;

/// <summary>
/// Pooled handle returned by the play methods: a thin facade over the ZSource it plays on. When
/// the source ends or stops, the source resets the handle, which goes back to the pool; calls on
/// it then do nothing until it is handed out again.
/// </summary>
public class ZHandle : ZPoolable
{
    internal ZSource _source;

    public Action OnPause;
    public Action OnStop;

    /// <summary>
    /// The source's volume for this play, drawn by ZCore; Volume and VolumeMult scale it.
    /// </summary>
    private float _baseVolume = 1f;
    private float _volume = 1f;
    private float _volumeMult = 1f;

    public static ZHandle CreateZHandle()
    {
        return new ZHandle();
    }

    public void SetSource(ZSource source)
    {
        _source = source;
        source.handle = this;
        UnPool();

        // Both factors start at 1, so the source keeps the volume it was given for this play.
        _baseVolume = source.Volume;
        _volume = 1f;
        _volumeMult = 1f;
    }

    /// <summary>
    /// A 0 to 1 factor on the play's volume. The value set is kept even after the source has
    /// ended, so fades can keep reading it back.
    /// </summary>
    public float Volume
    {
        get { return _volume; }
        set
        {
            _volume = value;
            ApplyVolume();
        }
    }

    /// <summary>
    /// A second factor, used to gate a loop without changing its Volume.
    /// </summary>
    public float VolumeMult
    {
        get { return _volumeMult; }
        set
        {
            _volumeMult = value;
            ApplyVolume();
        }
    }

    public Transform SourceTransform
    {
        get { return _source == null ? null : _source.SourceTransform; }
    }

    /// <summary>
    /// Plays the held source again from the start.
    /// </summary>
    public virtual void Play()
    {
        if (_source != null)
        {
            _source.UnPause(0);
        }
    }

    /// <summary>
    /// The source raises OnStop and then resets, which also resets and pools this handle.
    /// </summary>
    public void Stop()
    {
        if (_source != null)
        {
            _source.Stop();
        }
    }

    public override void Reset()
    {
        base.Reset();
        _source = null;
        OnPause = null;
        OnStop = null;
        _volume = 1f;
        _volumeMult = 1f;
        Pool();
    }

    protected override bool UnPool()
    {
        return ZPoolManager.Instance.PutHandleActive(this);
    }

    protected override bool Pool()
    {
        return ZPoolManager.Instance.PutHandleAvailable(this);
    }

    private void ApplyVolume()
    {
        if (_source == null)
        {
            return;
        }

        // ZSourceController clamps the result to 0..1.
        _source.Volume = _baseVolume * _volume * _volumeMult;
    }
}
