using UnityEngine;

public class Dirt : MonoBehaviour
{
    public enum DirtType
    {
        gib,
        mud,
        blood
    }
    public DirtType _type;
    public ZObject cleanSound;
    bool cleaned;

    public MeshFilter filter;
    public Mesh[] variants;

    void Awake()
    {
        // Only mud and gibs count toward the dirt total; blood does not.
        if (_type == DirtType.mud || _type == DirtType.gib) GameSystem.Instance.IncrementDirt();
        if (_type == DirtType.gib)
        {
            // The int Range excludes its upper bound, so any variant can be picked; variants must
            // not be empty for gibs.
            filter.mesh = variants[UnityEngine.Random.Range(0, variants.Length)];
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.layer != 9) return;
        // Guards against counting twice when both collision and trigger fire before the deferred
        // Destroy takes effect.
        if (cleaned) return;

        Player.Instance.CollectDirt(_type);
        if (_type == DirtType.mud || _type == DirtType.gib) GameSystem.Instance.CleanUpDirt();
        if (_type == DirtType.blood || _type == DirtType.gib) PoolController.Repool(transform);

        cleaned = true;
        Clean();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer != 9) return;
        if (cleaned) return;

        Player.Instance.CollectDirt(_type);
        if (_type == DirtType.mud || _type == DirtType.gib) GameSystem.Instance.CleanUpDirt();
        if (_type == DirtType.blood || _type == DirtType.gib) PoolController.Repool(transform);

        cleaned = true;
        Clean();
    }

    void OnEnable()
    {
        // Blood or a gib taken again from the pool after it was cleaned is dirt anew.
        if (!cleaned) return;
        cleaned = false;
        if (_type == DirtType.gib) GameSystem.Instance.IncrementDirt();
    }

    void Clean()
    {
        // Played at a world position without a parent, so the sound is not tied to this object,
        // which is destroyed next unless it went back to the pool.
        cleanSound.Play(transform.position);
        if (_type == DirtType.mud) Destroy(gameObject);
    }
}
