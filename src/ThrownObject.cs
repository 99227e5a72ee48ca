/*
 * Retires a thrown object: Disappear makes the player spit it out if eaten, makes every child
 * rigidbody dynamic and Uneatable, then adds DelayedDisapear and moves the object to layer 10.
 * Uneatable is an empty marker component.
 */
using UnityEngine;

public class ThrownObject : MonoBehaviour
    {
        private bool _initialised;
        private Rigidbody[] _rigidbodies;

        public void Init()
        {
            _initialised = true;
            _rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>(true);
        }

        public void Disappear()
        {
            // Init runs lazily if it was not called beforehand.
            if (!_initialised) Init();

            if (Player.Instance.EatenObject == gameObject)
            {
                Player.Instance.SpitOut(true);
            }

            foreach (Rigidbody rb in _rigidbodies)
            {
                rb.isKinematic = false;
                rb.gameObject.AddComponent<Uneatable>();
            }

            gameObject.AddComponent<DelayedDisapear>();
            gameObject.layer = 10;
        }
    }

    public class Uneatable : MonoBehaviour
    {
    }
