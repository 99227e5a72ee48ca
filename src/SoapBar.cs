/*
 * On each collision at least one second after the last spawn, the soap drops a pooled slippery
 * surface above itself with a random push. It then loses one of four health points and shrinks,
 * and is destroyed when health reaches zero.
 */
using UnityEngine;

public class SoapBar : MonoBehaviour
{
    public GameObject SlipperySurfacePrefab;
    float _spawnCooldown = 0.0f;
    int _health = 4;

    CustomEatable _customEatable;
    public ZObject SpawnSound;

    void Awake()
    {
        _customEatable = GetComponent<CustomEatable>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (Time.time > _spawnCooldown)
        {
            for (int i = 0; i < 1; ++i)
            {
                Rigidbody rb = PoolController.GetFromPool(SlipperySurfacePrefab).GetComponent<Rigidbody>();
                // The surface spawns 0.75 units above the soap, and the impulse is a random vector
                // of length up to 2.
                rb.transform.position = transform.position + new Vector3(0.0f, 0.75f, 0.0f);

                rb.AddForce(Random.insideUnitSphere * 2.0f, ForceMode.Impulse);
            }

            // Collisions within one second of a spawn are ignored, so a bouncing bar spawns at
            // most one surface per second.
            _spawnCooldown = Time.time + 1.0f;
            _health--;

            if (_health <= 0)
            {
                Player.Instance.ForceRemoveIfHolding(gameObject);
                Destroy(gameObject);
            }

            SpawnSound.Play(transform.position);

            // Target scale is 0.1 plus 0.125 per health point left: 3 health gives 0.475, and 1
            // gives 0.225.
            LeanTween.scale(gameObject, (0.1f + _health * 0.125f) * Vector3.one, 0.5f).setOnComplete(() =>
            {
                // Shrink down the size of the soap on the ground & in your hands
                _customEatable.CurrentScale = gameObject.transform.localScale;
            });
        }
    }
}
