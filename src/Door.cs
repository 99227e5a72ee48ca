/*
 * Swings a door open or shut on hack, and if that swing shut it, swings it back open after
 * _closedDuration. The hurt collider is on only while a swing is underway. OnValidate snaps the
 * door and its highlight collider to the serialized _open state in the editor, while RotateDoors
 * flips _open and tweens both to the matching angle. Once the door object is destroyed, the
 * highlight is hidden and UsageNumber is set to 0.
 */
using System.Collections;
using UnityEngine;

public class Door : Hackable
{
    /// <summary>
    /// Sets the sign of the open angle: Clockwise gives +_swingAngle about y, CounterClockwise
    /// gives -_swingAngle.
    /// </summary>
    public enum Swing { Clockwise, CounterClockwise }

    [Header("Door Parts")]
    [SerializeField] private float _swingAngle = 100.0f;
    [SerializeField] private float _rotationDuration = 0.25f;
    [SerializeField] private float _closedDuration = 5.0f;
    [SerializeField] private GameObject _door = null;
    [SerializeField] private Rigidbody _doorRigid = null;
    [SerializeField] private bool _open = false;
    [SerializeField] private Swing _swingDirection = Swing.Clockwise;
    [SerializeField] private Collider _hurtCollider = null;
    [SerializeField] private GameObject _highlightCollider = null;

    protected override void OnValidate()
    {
        base.OnValidate();

        if (_door != null && _highlightCollider != null)
        {
            var localAngles = _door.transform.localEulerAngles;
            // Example: with _swingAngle 100 and CounterClockwise, an open door is set to y = -100
            // and a closed one to 0.
            localAngles.y = _open ? _swingAngle * ((_swingDirection == Swing.Clockwise) ? 1 : -1) : 0;
            _door.transform.localEulerAngles = localAngles;
            _highlightCollider.transform.localEulerAngles = localAngles;
        }
    }

    void Start()
    {
        _hurtCollider.enabled = false;
    }

    public override void Hack()
    {
        // InUse spans the whole coroutine, including the closed wait, so swings never overlap.
        if (InUse) return;

        base.Hack();
        StartCoroutine(ToggleDoor());
    }

    public IEnumerator ToggleDoor()
    {
        InUse = true;

        var rotateWait = new WaitForSeconds(_rotationDuration);

        // The collider hurts only during the swing, _rotationDuration seconds, and is switched off
        // below.
        _hurtCollider.enabled = true;
        RotateDoors();
        yield return rotateWait;

        if (_door == null)
        {   // the door has been destroyed
            // don't close it again, as it'll boost thieves
            _highlightCollider.SetActive(false); // ...and disable handle
            UsageNumber = 0;
            InUse = false;
        }
        else
        {
            _hurtCollider.enabled = false;

            // _open is false here when this swing shut the door. It then stays shut for
            // _closedDuration and reopens, while a hack on a closed door leaves it open.
            if (_open == false)
            {
                yield return new WaitForSeconds(_closedDuration);

                // The door can also be destroyed during the wait; it is then retired as above.
                if (_door == null)
                {
                    _highlightCollider.SetActive(false);
                    UsageNumber = 0;
                    InUse = false;
                    yield break;
                }

                RotateDoors();
                yield return rotateWait;
            }

            InUse = false;
        }
    }

    private void RotateDoors()
    {
        // _open flips before the angle is computed, so each call moves the door to the opposite
        // state.
        _open = !_open;
        var angle = _open ? _swingAngle * ((_swingDirection == Swing.Clockwise) ? 1 : -1) : 0;

        var angles = _door.transform.localRotation;
        LeanTween.rotateLocal(_door, new Vector3(angles.x, angle, angles.z), _rotationDuration);

        angles = _highlightCollider.transform.localRotation;
        LeanTween.rotateLocal(_highlightCollider, new Vector3(angles.x, angle, angles.z), _rotationDuration);
    }
}
