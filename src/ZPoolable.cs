/*
 * Base type whose Pool and UnPool return false unless overridden.
 */
using UnityEngine;

public class ZPoolable
{
    protected virtual bool UnPool() { return false; }
    protected virtual bool Pool() { return false; }

    public virtual void Reset() { }
}
