/*
 * Adds a capped pool per prefab on top of PoolGroup's stack pools. UnpoolLimited keeps at most
 * limit instances of a prefab and, once all are in use, hands back the one grabbed longest ago.
 * Repool marks such instances free and deactivates them, and sends anything not tracked here to
 * the base stack pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class LimitedPoolGroup<T> : PoolGroup<T> where T : Component
{
    private readonly Dictionary<T, LimitedPool> LimitedPools = new Dictionary<T, LimitedPool>();

    private class PoolReference
    {
        public T Value;
        public bool Available;
        public float LastGrabbed;
    }

    private class LimitedPool
    {
        public List<PoolReference> List = new List<PoolReference>();
    }

    public T UnpoolLimited(T prefab, int limit)
    {
        LimitedPool limiter;
        if (!LimitedPools.TryGetValue(prefab, out limiter))
        {
            LimitedPools[prefab] = limiter = new LimitedPool();
        }

        PoolReference target = null;
        // Stops at the first free or destroyed slot; otherwise ends on the busy slot with the
        // smallest LastGrabbed. Example: limit 2, both slots busy, grabbed at 1.0 and 3.0, gives
        // the 1.0 slot, returned again while still active.
        for (int i = 0; i < limiter.List.Count; i++)
        {
            var reference = limiter.List[i];
            if (reference.Available || reference.Value == null)
            {
                target = reference;
                break;
            }
            if (target == null || target.LastGrabbed > reference.LastGrabbed)
                target = reference;
        }
        // A new slot is added when the list is empty, or when it is below the limit with nothing
        // free, so even a limit of zero yields one instance.
        if (target == null || (limiter.List.Count < limit && !target.Available && target.Value != null))
        {
            target = new PoolReference();
            limiter.List.Add(target);
        }
        target.LastGrabbed = Time.time;
        var value = target.Value;
        if (target.Value == null)
        {
            target.Value = value = PoolController.InstantiateHelper(prefab);
        }
        else if (target.Available)
        {
            target.Value.gameObject.SetActive(true);
        }
        target.Available = false;
        return value;
    }

    public override void Repool(T obj)
    {
        var poolable = obj.GetComponent<Poolable>();
        var prefab = poolable != null ? poolable.Prefab as T : null;
        if (prefab != null)
        {
            LimitedPool limiter;
            if (LimitedPools.TryGetValue(prefab, out limiter))
            {
                foreach (var reference in limiter.List)
                {
                    if (reference.Value == obj)
                    {
                        reference.Available = true;
                        obj.gameObject.SetActive(false);
                        return;
                    }
                }
            }
        }
        Repool(obj, poolable);
    }
}
