/*
 * Keeps a stack of inactive instances per prefab component. Unpool reuses one or instantiates
 * through PoolController.InstantiateHelper. Repool pushes an object back onto the stack of the
 * prefab its Poolable records.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class PoolGroup<T> where T : Component
{
    public Dictionary<T, Stack<T>> Pools = new Dictionary<T, Stack<T>>();
    /// <summary>
    /// Caches the T component found on each prefab GameObject, so GetComponent runs once per
    /// prefab.
    /// </summary>
    public Dictionary<GameObject, T> PoolLookup = new Dictionary<GameObject, T>();

    public T Unpool(GameObject prefab)
    {
        T scriptObj;
        if (!PoolLookup.TryGetValue(prefab, out scriptObj))
        {
            scriptObj = prefab.GetComponent<T>();
            PoolLookup[prefab] = scriptObj;
        }
        return Unpool(scriptObj);
    }

    public T Unpool(T prefab)
    {
        var pool = GetPool(prefab);
        // Entries destroyed while pooled compare equal to null and are discarded until a live one
        // turns up.
        while (pool.Count > 0)
        {
            var r = pool.Pop();
            if (r != null)
            {
                r.gameObject.SetActive(true);
                return r;
            }
        }
        return PoolController.InstantiateHelper(prefab);
    }

    private Stack<T> GetPool(T prefab)
    {
        Stack<T> pool;
        if (!Pools.TryGetValue(prefab, out pool))
            Pools.Add(prefab, pool = new Stack<T>());

        return pool;
    }

    public virtual void Repool(T obj)
    {
        var poolable = obj.GetComponent<Poolable>();
        Repool(obj, poolable);
    }

    protected void Repool(T obj, Poolable poolable)
    {
        if (poolable == null)
        {
            Debug.LogErrorFormat("Attempted to repool '{0}' but it is not poolable", obj.gameObject.name);
            return;
        }
        var asPrefab = poolable.Prefab as T;
        if (asPrefab == null)
        {
            // A Poolable whose prefab is a Transform belongs to the generic Transform pools, so
            // the object is handed to PoolController instead.
            if (poolable.Prefab as Transform != null)
            {
                Debug.LogErrorFormat("Attempted to repool '{0}' to pool {1} (Sending it to Transform instead)", obj.gameObject.name, typeof(T), poolable.Prefab.GetType());
                PoolController.Repool(obj.transform);
                return;
            }
            Debug.LogErrorFormat("Attempted to repool '{0}' to pool {1} (wanted a pool of {2}", obj.gameObject.name, typeof(T), poolable.Prefab.GetType());
            return;
        }
        obj.gameObject.SetActive(false);
        var pool = GetPool(asPrefab);
        pool.Push(obj);
    }

    public IEnumerator<float> ClearPool()
    {
        // Iterates a copy of the keys because the loop removes each entry from Pools.
        foreach (var pool in new List<T>(Pools.Keys))
        {
            var objs = Pools[pool];
            while (objs.Count > 0)
            {
                var obj = objs.Pop();
                if (obj == null)
                    continue;
                Object.Destroy(obj.gameObject);
                // Relies on the caller having started the LoadingUtils stopwatch; once 2 ms is
                // used it yields a frame, then resumes timing.
                if (LoadingUtils.CheckStopwatch())
                    yield return 0;

                LoadingUtils.ResumeStopwatch();
            }
            Pools.Remove(pool);
        }
    }
}
