/*
 * Trigger-only counterpart of HurtOnCollision: it hurts a thief whose rigidbody, or a KillBox's
 * master, enters the trigger, once per thief until the next completion. Each hit records trap
 * stats and achievements, applies the hurt, shakes the camera except for stuns and invokes
 * CollideAction. Completion then runs at once or after _onCompleteDelay; it clears the hit list
 * and destroys, repools or disables the object or this component as configured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HurtOnTrigger : MonoBehaviour
{
    private enum HurtType
    {
        BlowAway,
        SlipOver,
        Stun,
        KnockDown,
    };


    /// <summary>
    /// With None, completion only clears the hit list so the same thieves can be hurt again.
    /// </summary>
    private enum OnCompleteAction
    {
        None,
        Destroy,
        Disable
    };

    /// <summary>
    /// With None, no destroy or disable takes place.
    /// </summary>
    private enum OnCompleteTarget
    {
        None,
        GameObject,
        Component
    }

    [SerializeField]
    private HurtOnCollision.HurtSource _source;
    
    [SerializeField]
    private bool _isTrap;

    [SerializeField]
    private HurtType _hurtType;

    [SerializeField]
    private OnCompleteAction _onCompleteAction;

    [SerializeField]
    private OnCompleteTarget _onCompleteTarget;

    /// <summary>
    /// Zero or less completes right after the hit.
    /// </summary>
    [SerializeField]
    private float _onCompleteDelay;

    private Coroutine _coHandle;

    public Action CollideAction;

    private List<Thief> _thievesHit;

    // Use this for initialization
    void Start()
    {
        _thievesHit = new List<Thief>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            Thief thief = other.attachedRigidbody.GetComponent<Thief>();
            // A KillBox stands in for its master thief, so hits on it hurt that thief.
            KillBox killBox = other.attachedRigidbody.GetComponent<KillBox>();
            if (killBox != null)
            {
                thief = killBox.master;
            }

            if (thief != null && !_thievesHit.Contains(thief))
            {
                _thievesHit.Add(thief);

                // A second distinct thief before completion earns Collateral.
                if (_thievesHit.Count >= 2)
                {
                    AchievementManager.Instance.SetAchievement(Achievement.ID.Collateral);
                }
                if(_isTrap)
                    GameSystem.Instance.TrapsSuccessful++;
                
                HandleAchievements();

                switch (_hurtType)
                {
                    case HurtType.BlowAway:
                        // Pushes from this trigger's center toward the entering collider.
                        thief.BlowAway((other.transform.position - transform.position).normalized);
                        break;
                    case HurtType.SlipOver:
                        thief.SlipOver();
                        break;
                    case HurtType.Stun:
                        thief.Stun();
                        break;
                    case HurtType.KnockDown:
                        thief.BlowAway(Vector3.zero);
                        break;
                }

                if (_hurtType != HurtType.Stun) FollowCamera.Instance.Shake(0.1f, 0.6f);
                    

                if (CollideAction != null) CollideAction();

                if (gameObject != null)
                {
                    if (_onCompleteDelay > 0)
                    {
                        // Only one delayed completion is pending at a time: with a delay of 2,
                        // thieves hit at 0 and 1 seconds both complete at 2 seconds.
                        if(_coHandle == null) _coHandle = StartCoroutine(OnHurtCompleteDelay());
                    }
                    else
                    {
                        OnHurtComplete();
                    }
                }
            }
        }
    }

    private void HandleAchievements()
    {
        switch (_source)
        {
            case HurtOnCollision.HurtSource.Freezer:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Ice);
                break;
            case HurtOnCollision.HurtSource.CeilingFan:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Fan);
                break;
            case HurtOnCollision.HurtSource.CoffeeMachine:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Coffee);
                break;
            case HurtOnCollision.HurtSource.Soap:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Soap);
                break;
            case HurtOnCollision.HurtSource.Knife:
                if (Player.Instance.IsHacking)
                {
                    AchievementManager.Instance.SetAchievement(Achievement.ID.KnifeHack);
                }
                break;
            case HurtOnCollision.HurtSource.Fireplace:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Fireplace);
                break;
            case HurtOnCollision.HurtSource.Generic:
            case HurtOnCollision.HurtSource.Chair:
            // Window gives no achievement here; only HurtOnCollision checks escape windows.
            case HurtOnCollision.HurtSource.Window:
            case HurtOnCollision.HurtSource.Shower:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    void OnDisable()
    {
        // Disabling stops a waiting completion, so the next hurt may start one again.
        _coHandle = null;
    }

    IEnumerator OnHurtCompleteDelay()
    {
        yield return new WaitForSeconds(_onCompleteDelay);
        
        OnHurtComplete();
    }

    void OnHurtComplete()
    {
        // Clearing lets thieves already hurt be hurt again, and resetting _coHandle lets a later
        // hit start a new delay.
        _thievesHit.Clear();
        _coHandle = null;
        switch (_onCompleteAction)
        {
            case OnCompleteAction.Destroy:
                // Destroy with the Component target returns the whole object to the pool instead
                // of destroying it.
                if (_onCompleteTarget == OnCompleteTarget.GameObject) Destroy(gameObject);
                else if (_onCompleteTarget == OnCompleteTarget.Component) PoolController.Repool(gameObject);

                break;
            case OnCompleteAction.Disable:
                if (_onCompleteTarget == OnCompleteTarget.GameObject) gameObject.SetActive(false);
                else if (_onCompleteTarget == OnCompleteTarget.Component) enabled = false;

                break;
        }
    }
}
