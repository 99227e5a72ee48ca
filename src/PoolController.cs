/*
 * Lazily created persistent singleton in front of two static pools: one for particle systems and a
 * generic one, plain or capped, for prefabs keyed by their Transform. Objects from GetFromPool are
 * parented under a persistent ActiveBits object, and repooling moves them back under the
 * controller and deactivates them. Particle systems are started here, and a MEC coroutine returns
 * them to the pool when they finish. ClearPools destroys the pooled objects over several frames
 * within the LoadingUtils frame budget.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class PoolController : MonoBehaviour
{
    private static readonly PoolGroup<ParticleSystem> ParticlePools = new PoolGroup<ParticleSystem>();
    private static readonly LimitedPoolGroup<Transform> GenericPools = new LimitedPoolGroup<Transform>();
    private static PoolController _instance;
    private static Transform _activeBits;

    /// <summary>
    /// Creates the controller and ActiveBits on first use, so the returned parent exists.
    /// </summary>
    public static Transform ActiveBitsParent
    {
        get
        {
            EnsureInstance();
            return _activeBits;
        }
    }

    public static void EnsureInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("PoolController").AddComponent<PoolController>();
            CreateActiveBits();
        }
    }

    static void CreateActiveBits()
    {
        if (_activeBits != null)
        {
            Destroy(_activeBits.gameObject);
        }

        _activeBits = new GameObject("ActiveBits").transform;
        DontDestroyOnLoad(_activeBits.gameObject);
    }

    protected void Awake()
    {
        _instance = this;
        // A controller placed in a scene wakes before any EnsureInstance call.
        if (_activeBits == null) CreateActiveBits();
        DontDestroyOnLoad(gameObject);
    }

    public static void Repool(ParticleSystem system)
    {
        ParticlePools.Repool(system);
        FinishRepool(system);
    }

    /// <summary>
    /// Pooled objects wait inactive as children of the controller, which survives scene loads.
    /// </summary>
    private static void FinishRepool(Component system)
    {
        EnsureInstance();
        system.transform.SetParent(_instance.transform);
        system.gameObject.SetActive(false);
    }

    public static ParticleSystem PlayParticleSystemAtPoint(GameObject particlePrefab, Transform parent, bool allowLooping = false)
    {
        //parent handling.
        if (parent == null)
        {
            // Without a parent the system plays at the world origin with the prefab's local
            // rotation.
            return PlayParticleSystemAtPoint(particlePrefab, null, Vector3.zero, particlePrefab.transform.localRotation, allowLooping);
        }
        return PlayParticleSystemAtPoint(particlePrefab, parent, parent.transform.position + particlePrefab.transform.localPosition, particlePrefab.transform.localRotation, allowLooping);
    }

    public static ParticleSystem PlayParticleSystemAtPoint(GameObject particlePrefab, Transform parent, Vector3 position)
    {
        return PlayParticleSystemAtPoint(particlePrefab, parent, position, Quaternion.identity);
    }

    public static ParticleSystem PlayParticleSystemAtPoint(GameObject particlePrefab, Transform parent, Vector3 position, Quaternion localRotation, bool allowLooping = false)
    {
        if (particlePrefab == null)
            return null;

        var system = ParticlePools.Unpool(particlePrefab);
        system.transform.parent = parent;
        system.transform.position = position;
        system.transform.localRotation = localRotation;

        system.Play();
        EnsureInstance();
        Timing.RunCoroutine(RepoolOnCompletion(system, allowLooping));
        return system;
    }

    /// <summary>
    /// Looping systems without allowLooping get one second and are then repooled, since the while
    /// condition is false for them. Other systems are polled every frame until they stop playing; a
    /// destroyed system is dropped.
    /// </summary>
    static IEnumerator<float> RepoolOnCompletion(ParticleSystem particles, bool allowLooping)
    {
        if (particles != null && particles.main.loop && !allowLooping)
            yield return Timing.WaitForSeconds(1);

        while(particles != null && particles.isPlaying && (!particles.main.loop || allowLooping))
        {
            yield return 0;
        }
        if (particles != null)
            Repool(particles);
    }

    public static Transform GetFromPool(GameObject prefab)
    {
        EnsureInstance();
        // Uses the unbounded stack pool, not the capped one, and puts the result under ActiveBits,
        // which ResetPoolables later scans.
        var bit = GenericPools.Unpool(prefab.transform);
        bit.SetParent(_activeBits);

        return bit;
    }

    public static Transform GetFromLimitedPool(GameObject prefab, int limit)
    {
        // Unlike GetFromPool, the result is not moved under ActiveBits.
        return GenericPools.UnpoolLimited(prefab.transform, limit);
    }

    public static void Repool(Transform poolable)
    {
        if (poolable == null)
            return;

        GenericPools.Repool(poolable);
        FinishRepool(poolable);
    }

    public static void Repool(GameObject poolable)
    {
        if (poolable == null)
            return;

        Repool(poolable.transform);
        FinishRepool(poolable.transform);
    }

    /// <summary>
    /// Every instance gets a Poolable pointing at its prefab, which Repool uses to find the pool
    /// the object belongs to.
    /// </summary>
    public static T InstantiateHelper<T>(T prefab) where T : Component
    {
        var instance = Instantiate(prefab);
        var poolable = instance.GetComponent<Poolable>();
        if (poolable == null)
            poolable = instance.gameObject.AddComponent<Poolable>();
        poolable.Prefab = prefab;
        return instance;
    }

    public static void ClearPools(System.Action onComplete, bool destroyActiveBits = false)
    {
        // The pools are cleared by the coroutine from the next frame on, while ActiveBits is
        // replaced at once, destroying the old one with all its children.
        Timing.RunCoroutine(ClearPoolsCo(onComplete));

        if (destroyActiveBits)
        {
            CreateActiveBits();
        }
    }

    static IEnumerator<float> ClearPoolsCo(System.Action onComplete)
    {
        yield return 0;

        LoadingUtils.StartStopwatch();

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GenericPools.ClearPool()));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(ParticlePools.ClearPool()));

        LoadingUtils.StopStopwatch();

        if (onComplete != null)
        {
            yield return 0;
            onComplete();
        }
    }

    public static void ResetPoolables()
    {
        EnsureInstance();
        var count = _activeBits.childCount;
        Debug.LogFormat("Resetting {0} poolable object", _activeBits.childCount);
        // Walks backwards because each Repool moves the child out from under ActiveBits, shrinking
        // childCount as the loop runs.
        for (int i = count - 1; i >= 0; i--)
        {
            Repool(_activeBits.GetChild(i));
        }
    }
}
