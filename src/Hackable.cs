/*
 * Makes an object the player can hack a limited number of times: Hack plays a sound, spawns a
 * pooled particle, counts the use and shakes the camera, while subclasses add their own effect and
 * call DisableAfterUsageMax once uses run out. Awake gathers the child renderers, minus the
 * excluded ones, and one shared property block; Highlight and the InUse setter push that block to
 * them, and Activate swaps their material between the manager's active and inactive ones. Awake
 * must run before Highlight or InUse, since both write into the block. Subclasses can also find
 * nearby unalerted thieves with FindThievesInRadius and shatter Gibs with BreakApart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Hackable : MonoBehaviour
{
    #region default
    public SoundAction UseSound;
    
    [Tooltip("Set to -1 for infinite uses")]
    public int UsageNumber = 1;

    // registered amount of usages
    int _timesUsed = 0;

    // check if this hackable can be hacked
    private bool _inUse = false;

    public bool logme = false;

    public bool Active { get; private set; }

    /// <summary>
    /// With UsageNumber 2, counts 0 and 1 still leave uses; after the second Hack _timesUsed is 2
    /// and this turns false. UsageNumber 0 gives no uses at all.
    /// </summary>
    public bool HasUsesLeft
    {
        get { return UsageNumber == -1 || _timesUsed < UsageNumber; }
    }

    // On prefab validation
    protected virtual void OnValidate()
    {
        // Values below -1 become -1, so a typed -5 turns into infinite uses rather than a negative
        // count.
        UsageNumber = Mathf.Max(UsageNumber, -1);
    }

    /// <summary>
    /// Retrieves hack position, usually self (box collider)
    /// </summary>
    public Vector3 GetHackPos()
    {
        // An assigned override transform wins; otherwise the object's own position is used.
        if (_hackPosOverride != null) return _hackPosOverride.position;
        return transform.position;
    }
    #endregion

    #region effect fx
    [SerializeField]
    private GameObject[] _excludeRenderers;
    
    private List<Renderer> _renderers;
    public float hueShift = 0.5f;
    private MaterialPropertyBlock propertyBlock;

    public bool InUse
    {
        get { return _inUse; }
        // Setting false first returns the hack particle to the pool. The cooldown flag is only
        // written into the shared block, so Highlight(false) is what applies it to the renderers,
        // and that call also clears the highlight alpha.
        protected set
        {
            if (!value)
            {
                RepoolParticle();
            }

            _inUse = value;
            propertyBlock.SetInt("_Cooldown", _inUse ? 1 : 0);
            Highlight(false);
        }
    }


    protected void Awake()
    {
        // Always get reference to all materials, because selective list of materials has
        // bad edge cases if you are a scene-editor

        Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);

        _renderers = new List<Renderer>();
        foreach (Renderer rend in allRenderers)
        {
            _renderers.Add(rend);
        }

        // remove any unused renderers if specified
        if (_excludeRenderers != null)
        {
            foreach (GameObject go in _excludeRenderers)
            {
                // Includes inactive children, matching the full gather above, so excluded
                // renderers are removed even while hidden.
                Renderer[] removeRenderers = go.GetComponentsInChildren<Renderer>(true);
                if (removeRenderers != null)
                {
                    foreach (Renderer rend in removeRenderers)
                    {
                        if (_renderers.Contains(rend)) _renderers.Remove(rend);
                    }
                }
            }
        }

        // Created before the Highlight call below, which writes into it.
        propertyBlock = new MaterialPropertyBlock();

        Highlight(false);
    }
	
    /// <summary>
    /// Writes alpha and hue into the shared block, which also carries the cooldown flag set by
    /// InUse, drops renderers destroyed since Awake, then applies the block to each remaining
    /// renderer.
    /// </summary>
    public void Highlight(bool selected)
    {
        propertyBlock.SetFloat("_Alpha", (selected) ? 1f : 0f);
        propertyBlock.SetFloat("_HueShift", hueShift);
        if (_renderers != null)
        {
            _renderers.RemoveAll(r => r == null);
            foreach (Renderer rend in _renderers)
            {
                rend.SetPropertyBlock(propertyBlock);
            }
        }
    }

    public void Activate(bool active)
    {
        // Turning on is refused once uses are spent, while turning off always goes through.
        if (active && !HasUsesLeft) return;
        
        Active = active;

        if (_renderers != null)
        {
            _renderers.RemoveAll(r => r == null);
            foreach (Renderer rend in _renderers)
            {
                // HackableManager.Instance must exist whenever the list holds renderers.
                rend.material = (active == true) ? (HackableManager.Instance.ActiveMaterial) : (HackableManager.Instance.InactiveMaterial);
            }
        }
    }
    #endregion

    #region thief detection
    [SerializeField]
    [Header("Hack FX")]
    private GameObject _hackParticlePrefab;

    [SerializeField]
    private Transform _customParticleTransform;

    [SerializeField]
    private Transform _hackPosOverride;

    private Transform _particle;
    
    private List<Thief> _thievesInRange;
    #endregion

    #region screenshake
    [Header("Screenshake")]
    public bool ShakeOnUse = true;
    public float ShakeStrength = 1.5f;
    #endregion

    // function for basic trap use behavior (gets overridden)
    public virtual void Hack()
    {
        NavMeshHit hit;
        // The sound goes to the nearest walkable navmesh point within 4 units; with none found it
        // plays at this position flattened to height 0.
        if (NavMesh.SamplePosition(transform.position, out hit, 4f, NavMesh.AllAreas))
        {
            UseSound.PlaySound(hit.position);
        }
        else
        {
            Vector3 pos = transform.position;
            pos.y = 0;
            UseSound.PlaySound(pos);
        }

        if (_hackParticlePrefab != null)
        {
            // Kept in _particle so RepoolParticle can return it to the pool when InUse goes false.
            _particle = PoolController.GetFromPool(_hackParticlePrefab);
            if (_customParticleTransform != null)
            {
                _particle.position = _customParticleTransform.position;
                _particle.rotation = _customParticleTransform.rotation;
                _particle.localScale = _customParticleTransform.localScale;
            }
            else
            {
                _particle.position = transform.position;
            }
        }
        
        Highlight(false);

        // Counted here, but only subclasses that call DisableAfterUsageMax act on running out.
        _timesUsed++;

        // _incrementTrapUsage lets an object stay out of the global trap count.
        if(_incrementTrapUsage) GameSystem.Instance.TrapsActivated++;

        if (ShakeOnUse) FollowCamera.Instance.Shake(0.4f, ShakeStrength);
    }
	
    // basic disable functionality, set active to false after hack
    protected void DisableAfterUsageMax()
    {
        if (!HasUsesLeft)
        {
            Activate(false);
            HackableManager.Instance.RemoveHackable(this);

            enabled = false;

            if (_hackHelper != null)
            {
                _hackHelper.enabled = false;
            }
        }
    }
	
	// repool particle effect when deactivated
	private void RepoolParticle()
	{
		if(_particle != null)
			PoolController.Repool(_particle.gameObject);
		
		// Cleared so a later call does not repool the same object again.
		_particle = null;
	}

    public virtual void BreakApart()
    {
        // Children are copied first because each is unparented in the loop below, which would
        // change Gibs.transform while it was being enumerated.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in Gibs.transform)
        {
            children.Add(child);
        }

        foreach (Transform child in children)
        {
            GameObject obj = child.gameObject;

            var rigidbody = obj.AddComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            rigidbody.transform.parent = null;
            // Each gib gets an impulse of up to 5 along the diagonal, either way.
            rigidbody.AddForce(Vector3.one * UnityEngine.Random.Range(-1f, 1f) * 5, ForceMode.Impulse);

            obj.AddComponent<DelayedDisapear>();
            obj.layer = 10;
        }
    }

    // for thief detection
    protected List<Thief> FindThievesInRadius(float radius)
    {
        // One list is reused for every call, so a returned list is cleared and refilled by the
        // next call.
        if (_thievesInRange == null)
        {
            _thievesInRange = new List<Thief>();
        }

        _thievesInRange.Clear();

        foreach (Thief thief in NPCManager.liveNPCs)
        {
            // Skips thieves that are deafBlind, fully alert or knocked down.
            if (thief != null && !thief.deafBlind && thief._state != Thief.State.fullyAlert && !thief.knockedDown)
            {
                if (ThiefInRange(thief, radius)) _thievesInRange.Add(thief);
            }
        }

        return _thievesInRange;
    }

    private bool ThiefInRange(Thief thief, float radius)
    {
        Vector3 thiefPos = thief.transform.position;
        // Heights are matched so only horizontal distance counts: from (0,0,0), a thief at (3,5,4)
        // is 5 away and in range for radius 5.
        thiefPos.y = transform.position.y;
        return Vector3.Distance(transform.position, thiefPos) <= radius;
    }
    
    [SerializeField]
    private bool _incrementTrapUsage = true;

    [SerializeField]
    protected GameObject Gibs; //Gibs to apear after dismemberment

    [SerializeField]
    private Collider _hackHelper;

    void Start()
    {
        SetHackHelper();
    }

    /// <summary>
    /// Can be called again after the cursor setting changes to resync the helper collider, which is
    /// on only while the hack wheel cursor is off.
    /// </summary>
    public void SetHackHelper()
    {
        if (_hackHelper != null)
        {
            _hackHelper.enabled = !InGameUI.Instance.UseHackWheelCursor;
        }
    }
}
