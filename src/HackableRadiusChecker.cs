/*
 * Each frame, finds which registered Hackables lie within Radius of this object on the horizontal
 * plane, activates those in range, and deactivates only those that were in range on the previous
 * frame. The previous frame's set is copied into _wasInRange before the current set is rebuilt, so
 * calling StoreLastHackables before Clear matters. Other code reads the current set through
 * TransformInRange and HackablesInRange. Enabling and disabling the component switch the cursor
 * texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class HackableRadiusChecker : MonoBehaviour {

    public float Radius;
    List<Hackable> _hackablesInRange = new List<Hackable>();
    List<Hackable> _wasInRange = new List<Hackable>();

    Vector3 _lastPlayerPos;

    public Texture2D defaultCursor;
    public Texture2D inactiveCursor;
    
    private void Start() {
        _hackablesInRange = new List<Hackable>();
    }

    public void SetInactive()
    {
        Cursor.SetCursor(inactiveCursor, new Vector2(0, 0), CursorMode.Auto);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, Radius);
    }

    void Update()
    {
        _lastPlayerPos = transform.position;

        // Must run before the Clear below, or _wasInRange would always be empty and nothing would
        // be deactivated on leaving range.
        StoreLastHackables();

        _hackablesInRange.Clear();

        foreach (var hackable in HackableManager.Instance.Hackables)
        {
            if (hackable != null && hackable.enabled)
            {
                if (HackableInRange(hackable))
                {
                    _hackablesInRange.Add(hackable);
                    hackable.Activate(true);
                }
                else if (_wasInRange.Contains(hackable))
                {
                    hackable.Activate(false);
                }
            }
        }

        FollowCamera.HacksReady = true;
    }

    void OnEnable()
    {
        FollowCamera.HacksReady = false;
        Cursor.SetCursor(defaultCursor, new Vector2(0, 0), CursorMode.Auto);
    }

    void OnDisable()
    {
        Cursor.SetCursor(inactiveCursor, new Vector2(0, 0), CursorMode.Auto);
    }

    bool HackableInRange(Hackable hackable)
    {
        Vector3 hackablePos = hackable.transform.position;
        // Height is ignored, so a hackable 3 units above the player and 2 units away horizontally
        // counts as distance 2.
        hackablePos.y = _lastPlayerPos.y;
        float dist = Vector3.Distance(_lastPlayerPos, hackablePos);
        return dist <= Radius;
    }

    void StoreLastHackables()
    {
        _wasInRange.Clear();
        foreach (var hackable in _hackablesInRange)
        {
            _wasInRange.Add(hackable);
        }
    }

    public Hackable TransformInRange(Transform transformToCheck)
    {
        foreach (var hackable in _hackablesInRange)
        {
            if (hackable.transform == transformToCheck) return hackable;
        }

        return null;
    }
    public List<Hackable> HackablesInRange()
    {
        return _hackablesInRange;
    }
}
