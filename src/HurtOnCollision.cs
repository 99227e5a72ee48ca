/*
 * Hurts each thief at most once when a rigidbody belonging to it enters this object's trigger or
 * collision, finding the Thief on that rigidbody's root. A hit records trap stats and
 * achievements, optionally breaks this object into its gibs, applies the chosen hurt to the thief
 * and shakes the camera except for stuns. Afterwards the object may attach to the hit body, blink
 * out over about two seconds, or remove this component, with Disable also deactivating the object.
 * Start caches renderers, rigidbodies and colliders only for the modes that use them, and
 * _thievesHit is cleared on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HurtOnCollision : MonoBehaviour
{
    /// <summary>
    /// Also used by HurtOnTrigger to pick achievements.
    /// </summary>
    public enum HurtSource
    {
        Generic,
        Chair,
        Freezer,
        CeilingFan,
        Window,
        CoffeeMachine,
        Soap,
        Knife,
        Shower,
        Fireplace
    };
    
    private enum HurtType
    {
        BlowAway,
        SlipOver,
        Stun,
        KnockDown,
    };

    private enum OnCollisionAction
    {
        None,
        Disable,
        Attach
    };

    [SerializeField]
    private HurtSource _source;

    [SerializeField]
    private bool _isTrap;

    [SerializeField]
    private HurtType _hurtType;

    [SerializeField]
    private OnCollisionAction _action;

    [SerializeField]
    private bool _disappear;

    private Renderer[] _renderers;
    private Rigidbody[] _rigidbodies;
    private Collider[] _colliders;
    private Coroutine _coHandle;

    /// <summary>
    /// Invoked after each new thief is hurt, before any disappearing or removal.
    /// </summary>
    public Action CollideAction;

    /// <summary>
    /// Thieves already hurt by this component; several body parts of one thief hitting count once.
    /// </summary>
    private List<Thief> _thievesHit;


    public bool Breakable;
    public GameObject Gibs;
    /// <summary>
    /// Used with Breakable: Original is hidden and Gibs take its place.
    /// </summary>
    public GameObject Original;

    /// <summary>
    /// Compared with the thief's cached escape window for the Window achievement.
    /// </summary>
    public int EscapeWindowId;
    
    public bool Instakill;

    void Start()
    {
        if (_disappear)
        {
            _renderers = gameObject.GetComponentsInChildren<Renderer>();
        }

        if (_action == OnCollisionAction.Attach)
        {
            _rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
            _colliders = gameObject.GetComponentsInChildren<Collider>();
        }

        _thievesHit = new List<Thief>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (enabled)
        {
            if(other.attachedRigidbody != null) Collide(other.attachedRigidbody);
        }
        
    }

    void OnCollisionEnter(Collision collision)
    {
        if (enabled)
        {
            if(collision.rigidbody != null) Collide(collision.rigidbody);
        }
    }

    private void Collide(Rigidbody rigidbody)
    {
        if (rigidbody != null)
        {
            // Looking on the root lets any limb's rigidbody lead to the same Thief.
            Thief thief = rigidbody.transform.root.GetComponent<Thief>();  
            if (thief != null && !_thievesHit.Contains(thief))
            {
                _thievesHit.Add(thief);

                // A second distinct thief hit by the same object before the list is cleared earns
                // Collateral.
                if (_thievesHit.Count >= 2)
                {
                    AchievementManager.Instance.SetAchievement(Achievement.ID.Collateral);
                }

                if(_isTrap)
                    GameSystem.Instance.TrapsSuccessful++;
                
                //Thief Breaks
                if (Breakable)
                {
                    Gibs.SetActive(true);
                    // Unparented before BreakAppart destroys this object, so the gibs survive it.
                    Gibs.transform.parent = null;
                    BreakAppart();
                    Original.SetActive(false);
                }


                HandleAchievements(thief);

                switch (_hurtType)
                {
                    case HurtType.BlowAway:
                        // Direction from this object to the hit body: at (0,0,0) hitting a body at
                        // (0,0,2) gives (0,0,1).
                        thief.BlowAway((rigidbody.transform.position - transform.position).normalized);
                        break;
                    case HurtType.SlipOver:
                        thief.SlipOver();
                        break;
                    case HurtType.Stun:
                        thief.Stun();
                        break;
                    case HurtType.KnockDown:
                        // A zero direction knocks the thief down without pushing it.
                        thief.BlowAway(Vector3.zero);
                        break;
                }

                if (_hurtType != HurtType.Stun) FollowCamera.Instance.Shake(0.1f, 0.6f);

                if (Instakill)
                {
                    thief.Instakill();
                }

                if (_action == OnCollisionAction.Attach)
                {
                    // Parenting to the hit body and making the object's own rigidbodies kinematic
                    // lets it ride along; its colliders are destroyed so it causes no further
                    // hits, and Uneatable marks the parts.
                    gameObject.transform.SetParent(rigidbody.transform);
                    if (_rigidbodies != null)
                    {
                        foreach (Rigidbody rb in _rigidbodies)
                        {
                            rb.isKinematic = true;
                            rb.gameObject.AddComponent<Uneatable>();
                        }
                    }
                    if (_colliders != null)
                    {
                        foreach (Collider col in _colliders)
                        {
                            Destroy(col);
                        }
                    }

                    // Taken out of the player's hold, since it now moves with the thief.
                    Player.Instance.ForceRemoveIfHolding(gameObject);
                }

                if (CollideAction != null) CollideAction();

                if (_disappear && _renderers != null)
                {
                    // _coHandle lets only one blink sequence run even if more thieves are hit
                    // meanwhile.
                    if (_coHandle == null) _coHandle = StartCoroutine(Disappear());
                }
                else if (_action != OnCollisionAction.None)
                {
                    // With action None and no disappear, the component stays and can still hurt
                    // new thieves.
                    DestroyComponents();
                }
            }
        }
    }

    private void HandleAchievements(Thief thief)
    {
        switch (_source)
        {
            case HurtSource.Freezer:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Ice);
                break;
            case HurtSource.CeilingFan:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Fan);
                break;
            case HurtSource.Window:
                WindowCollisionCheck(thief);
                break;
            case HurtSource.CoffeeMachine:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Coffee);
                break;
            case HurtSource.Soap:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Soap);
                break;
            case HurtSource.Knife:
                if (Player.Instance.IsHacking)
                {
                    AchievementManager.Instance.SetAchievement(Achievement.ID.KnifeHack);
                }
                break;
            case HurtSource.Fireplace:
                AchievementManager.Instance.SetAchievement(Achievement.ID.Fireplace);
                break;
            case HurtSource.Generic:
            case HurtSource.Chair:
            case HurtSource.Shower:
                break;
            default:
                // Any HurtSource value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void WindowCollisionCheck(Thief thief)
    {
        Debug.Log("check window " + thief.CachedEscapeWindowId + " " + EscapeWindowId);
        // Only the window this thief cached as its escape gives the achievement.
        if (thief.CachedEscapeWindowId == EscapeWindowId)
        {
            AchievementManager.Instance.SetAchievement(Achievement.ID.Window);
        }
    }
    

    void OnDisable()
    {
        // Re-enabling starts with an empty list, so earlier thieves can be hurt again.
        if(_thievesHit != null) _thievesHit.Clear();
    }

    IEnumerator Disappear()
    {
        // Timeline: a 1 s wait, then off, on, off, on, off with 0.3 s between, so removal comes
        // about 2.2 s after the hit.
        yield return new WaitForSeconds(1f);

        ToggleRenderers(false);
        WaitForSeconds wait = new WaitForSeconds(0.3f);
        yield return wait;

        ToggleRenderers(true);
        yield return wait;

        ToggleRenderers(false);
        yield return wait;

        ToggleRenderers(true);
        yield return wait;
        
        ToggleRenderers(false);

        DestroyComponents();
    }

    private void ToggleRenderers(bool enabled)
    {
        foreach (var rend in _renderers)
        {
            rend.enabled = enabled;
        }
    }

    private void DestroyComponents()
    {
        if(_thievesHit != null) _thievesHit.Clear();
        // Disable hides the whole object; every path then removes this component.
        if (_action == OnCollisionAction.Disable)
        {
            gameObject.SetActive(false);
        }

        Destroy(this);
    }

    private void BreakAppart()
    {
        // Each gib child gets a dynamic rigidbody, delayed disappearance and layer 10, like
        // Hackable.BreakApart but without an impulse.
        foreach (Transform child in Gibs.transform)
        {
            GameObject obj = child.gameObject;

            var rigidbody = obj.AddComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            obj.AddComponent<DelayedDisapear>();

            obj.layer = 10;
        }
        Destroy(gameObject);
    }

}
