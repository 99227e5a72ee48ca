/*
 * Holds per-sound settings and plays a ZObject sound while also registering a game-world sound of
 * Radius and Volume through GameSystem. Looping needs StartLoop first, which starts the sound
 * muted. PlaySoundLoop then unmutes and moves it but returns early while frequencyLock is set.
 * EndLoop mutes it again without stopping it.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundAction
{
    public ZObject Sound;
    public float Radius = 2.0f;
    public float Volume = 0.25f;
    public bool frequencyLock { get; set; } 
    
    public float MaxFrequency = 0.25f;
    
    public void PlaySound(Vector3 location, GameObject _root = null)
    {
        GameSystem.Instance.CreateSound(location,Radius, Volume, _root);
        ZObjectMethods.Play(Sound, location, 1.0f, 1.0f);
    }
    
    private ZHandle handle;
    public ZHandle StartLoop()
    {
        handle = ZObjectMethods.Play(Sound);
        handle.VolumeMult = 0;
        return handle;
    }

    public void EndLoop()
    {
        if (handle != null)
        {
            handle.VolumeMult = 0;
        }
    }

    public void PlaySoundLoop(Vector3 location)
    {
        if (frequencyLock)
        {
            return;
        }

        GameSystem.Instance.CreateSound(location, Radius, Volume, null);
        handle.VolumeMult = 1;
        handle.SourceTransform.position = location;
        GameSystem.Instance.LockSound(this, MaxFrequency);
    }
}
