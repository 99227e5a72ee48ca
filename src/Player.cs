/*
 * Drives the player character: each frame Update reads Rewired input and runs a small state
 * machine that sets the rigidbody's velocity directly for walking, ram aiming and ramming. It also
 * runs the eat, hold-out and spit cycle for small rigidbodies, an energy meter that gates the ram,
 * hacking mode, damage and death. Walking, sprinting, ram charge and collision handling all share
 * CurrentMoveState, CurrentMoveSpeed, _moveBaseSpeed and ChargeSpeed. Awake must run before
 * anything reads Instance. Start must run before Update, because Update uses _rigidbody,
 * PlayerInput and the sound handles that Start creates.
 */
using UnityEngine;
using System.Collections;
using Rewired.Demos;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. OnDestroy clears it only while it still points at this object, so destroying
    /// an older player does not null out a newer one.
    /// </summary>
    public static Player Instance { get; private set; }

    /// <summary>
    /// Walking speed, either SneakSpeed or SprintSpeed. The Sprint button toggles it, and HitStop
    /// restores it from isSprinting after a ram.
    /// </summary>
    private float _moveBaseSpeed = SneakSpeed;

    public bool isHiding;
    public bool isSprinting;

    /// <summary>
    /// Walking input is read only in FreeMoving and Idle. Releasing Charge with full energy enters
    /// PrepareRam, and a second release enters Ramming, which FixedUpdate drives until HitStop
    /// returns to Idle. Brakes is set only by Brakes().
    /// </summary>
    public enum MovementState { Idle, Ramming, PrepareRam, Brakes, FreeMoving }

    /// <summary>
    /// Base and Sprint choose _moveBaseSpeed. Ram is set when a ram launches, and ResetSpeed or
    /// HitStop put it back to Base.
    /// </summary>
    public enum MovemementSpeed { Base, Sprint, Ram }

    public MovementState CurrentMoveState { get; private set; }
    public MovemementSpeed CurrentMoveSpeed { get; private set; }

    public Rigidbody _rigidbody;
    private bool _rotateClockwise;

    /// <summary>
    /// Applied straight as velocity magnitude, in units per second along the player's forward axis.
    /// </summary>
    private const float SneakSpeed = 0.8f;
    private const float SprintSpeed = 2.5f;

    /// <summary>
    /// Velocity used by ChargeForward while ramming. It is set to ChargeMaxSpeed once aiming
    /// finishes, zeroed on a ram hit, and reset to _moveBaseSpeed by ResetSpeed.
    /// </summary>
    public float ChargeSpeed;

    private float _chargeSpeedIncrement = 4f;

    /// <summary>
    /// ResetSpeed clears this. HitStop calls ResetSpeed only when this exceeds _maxHits.
    /// </summary>
    private int _numHits;
    private int _maxHits = 3;

    public const float ChargeMaxSpeed = 16f;

    private const float HitStopBaseTime = 0.01f;
    /// <summary>
    /// Pause after a ram hit grows with charge speed. ChargeSpeed 16 gives 0.01 * (1 + 16) = 0.17
    /// s, while ChargeSpeed 0 gives 0.01 s. HandleCollision starts HitStop, which reads this value
    /// right away, before it zeroes ChargeSpeed.
    /// </summary>
    public float HitStopTime { get { return HitStopBaseTime * (1 + ChargeSpeed); } }

    public bool StartedMoving { get; private set; }

    public Camera FPSCamera;

    /// <summary>
    /// Accumulates time spent in PrepareRam. The ram can launch only after it reaches 0.25 s.
    /// </summary>
    private float _prepareRamDelayTime;
    /// <summary>
    /// Makes the one-time ram setup (max charge, stop, trail, particle) run once per aim.
    /// </summary>
    private bool _prepareRamInit;

    public UnityEngine.UI.Image EnergyIndicator;

    [Header("Interactions")]
    public GameObject HackingIndicator;


    [Header("Effects")]
    public ParticleSystem CollisionParticle;
    public TrailRenderer TrailRenderer;
    public ParticleSystem PowerParticle;
    public ParticleSystem CleaningParticle;
    public ParticleSystem SprintParticle;
    public ParticleSystem VentParticle;
    public SpiritWorldEffect HackingOverlayEffect;

    [Header("UI")]
    public UnityEngine.UI.Text SecondaryLabel;

    [Header("Sound")]
    public SoundAction SprintSound;
    public SoundAction DashSound;
    public ZObject IdleSound;
    public SoundAction SpitSound;
    public SoundAction SuckSound;
    public SoundAction HonkSound;
    public ZObject DamageSound;
    public ZObject DeathSound;
    public ZObject CleanSound;
    public ZObject movementSound;

    private ZHandle moveHandle;
    private ZHandle sprintHandle;

    /// <summary>
    /// Example: after the Sprint toggle _moveBaseSpeed is 2.5, so this reads true in any state
    /// other than Idle.
    /// </summary>
    public bool IsActivelySprinting
    {
        get { return _moveBaseSpeed > SneakSpeed && CurrentMoveState != MovementState.Idle; }
    }

    /// <summary>
    /// Kept in 0..1 by UpdateEnergy. A ram needs 1 and consumes 1.
    /// </summary>
    public float _energyPercentage { get; set; }

    [TooltipAttribute("Can eat rigidbodies with a mass *less than* this value")]
    public float MaxEatableMass = 10f;

    public GameObject EatenObject { get; private set; }
    private Rigidbody _eatenRigidbody;
    private Collider[] _eatenColliders;
    private CustomEatable _eatenCustomScript;
    private ThrownObject _eatenThrownScript;
    private bool _holdingItemOut;
    public bool IsHoldingItemOut
    {
        get
        {
            if (EatenObject != null && _holdingItemOut)
                return true;

            return false;
        }
    }

    public int health = 3;
    [SerializeField]
    private float _energyBloodChunk = 0.05f;
    [SerializeField]
    private float _energyThiefGib = 0.1f;

    [Header("Damage")]
    public GameObject DamageParticles;
    public GameObject Gibs;
    public bool damagedLocked = false;

    public bool InputLocked = false;

    public float SuckThiefDur = 1.5f;

    public bool IsHacking { get; private set; }

    [Header("Cleaning")]
    public ParticleSystem CleanUpFX;

    public HackableRadiusChecker HackableChecker { get; private set; }

    public GameObject ThiefGib;

    public bool _PreDeath { get; set; }

    public Rewired.Player PlayerInput { get; private set; }

    private void Awake()
    {
        Instance = this;
        // Pushes the starting energy to the UI. UpdateEnergy reads GameSystem.Instance, so that
        // object must already exist here.
        UpdateEnergy(0f);

        HackableChecker = HackingIndicator.GetComponent<HackableRadiusChecker>();
        HackableChecker.SetInactive();

        StartedMoving = false;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {        
        // Start needs the rigidbody and the Rewired player before Update runs.
        _rigidbody = GetComponent<Rigidbody>();        
        AssignController();
        ChargeSpeed = _moveBaseSpeed;

        // Also switches off the trail and power particle and sets the Base speed mode.
        ResetSpeed();
        ZObjectMethods.Play(IdleSound, transform);
        DashSound.StartLoop();
        // Both loops start silent. Update sets their volumes each frame so that at most one of
        // them is heard.
        sprintHandle = SprintSound.StartLoop();
        sprintHandle.Volume = 0;

        moveHandle = ZObjectMethods.Play(movementSound);
        moveHandle.Volume = 0;
        isSprinting = false;

        // Setting true and then toggling leaves hacking off. It applies the normal prompts, hides
        // the indicator and sets timeScale to 1 without toggling the overlay effect.
        IsHacking = true;
        ToggleHacking(false);

        BloodMaster.Instance.ClearAll();
    }    

    private void AssignController()
    {
        PlayerInput = Rewired.ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // This check runs before the sound update, so blocked UI input also freezes the
        // movement-sound mix.
        if(InGameUI.Instance != null && InGameUI.Instance.BlockInput)
            return;

        // While death is pending, velocity is forced to zero every frame and no input is read.
        if (_PreDeath)
        {
            _rigidbody.velocity = Vector3.zero;
            return;
        }

        // pausemenu is active? cancel input!
        if (PauseMenuUI.Instance != null && PauseMenuUI.Instance.Paused) return;

        // Above 0.5 units/s, the sprint loop is heard in Sprint mode and the movement loop
        // otherwise. Below that speed, both are muted and the dash loop ends.
        if (_rigidbody.velocity.magnitude > 0.5f)
        {
            if (CurrentMoveSpeed == MovemementSpeed.Ram && DashSound != null)
                DashSound.PlaySoundLoop(transform.position);

            var shouldRun = CurrentMoveSpeed == MovemementSpeed.Sprint;
            sprintHandle.Volume = shouldRun ? 1 : 0;
            moveHandle.Volume = shouldRun ? 0 : 1;
        }
        else
        {
            if (DashSound != null)
                DashSound.EndLoop();

            sprintHandle.Volume = 0;
            moveHandle.Volume = 0;
        }



        // This check comes after the sound mix, so sounds keep tracking speed while input is
        // locked by a thief meal or damage.
        if (InputLocked || damagedLocked)
            return;

        FreeMovementControls();

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.V))
        {
            GameSystem.Instance.DeactivateCurrentCamera();
            SetFPSCameraActive(true);
        }

        // An active tutorial blocks the item, honk and hack actions but not movement.
        if (InGameUI.Instance != null && InGameUI.Instance.TutorialActive) return;

        // Each Suck press moves one step through the cycle: swallow, then hold out, then drop.
        // Shoot throws only an item that is held out.
        if (PlayerInput.GetButtonDown("Suck"))
        {
            if (EatenObject == null)
                Eat();
            else if (!_holdingItemOut)
                HoldOut();
            else if (_holdingItemOut)
                SpitOut(true);
        }

        else if (PlayerInput.GetButtonDown("Shoot"))
        {
            if (EatenObject != null && _holdingItemOut)
                SpitOut(false);
        }

        // Honk and Hack share an else-if, so Honk wins if both are pressed in the same frame.
        if (PlayerInput.GetButtonDown("Honk"))
        {
            Honk();
        }

        else if (PlayerInput.GetButtonDown("Hack"))
        {
            ToggleHacking();
        }
    }

    /// <summary>
    /// Clears every hackable and flips IsHacking. A timeScale of 0.2 slows physics,
    /// Time.deltaTime-based movement and WaitForSeconds, but not WaitForSecondsRealtime.
    /// </summary>
    void ToggleHacking(bool activateEffect = true)
    {
        HackableManager.Instance.DeactivateAll();
        IsHacking = !IsHacking;

        InGameUI.Instance.SetControlPromptSet(IsHacking ? InGameUI.ControlPromptSet.Hacking : InGameUI.ControlPromptSet.Standard);
        HackingIndicator.gameObject.SetActive(IsHacking);

        if (activateEffect)
            HackingOverlayEffect.ToggleEffect();

        GameUI.Instance.AllowMouse(true);
        UIPointer.Instance.SetVisible(IsHacking);

        Time.timeScale = IsHacking ? 0.2f : 1f;
    }

    void Honk()
    {
        HonkSound.PlaySound(transform.position);
    }

    /// <summary>
    /// Brings a swallowed item back. The item was hidden, scaled to zero and had its colliders
    /// disabled in Eat. It stays parented to the player, so it follows at the hold position.
    /// </summary>
    void HoldOut()
    {
        if (EatenObject == null || isHiding)
            return;

        InGameUI.Instance.SetControlPromptSet(InGameUI.ControlPromptSet.Holding);

        _holdingItemOut = true;

        if (_eatenCustomScript != null && _eatenCustomScript.ActivateHurtAfterEaten)
            _eatenCustomScript.ActivateHurt();

        EatenObject.SetActive(true);
        // Stops a shrink still running from the swallow, so its completion cannot hide the item.
        LeanTween.cancel(EatenObject);
        
        // Defaults apply when there is no CustomEatable. A CurrentScale of zero also falls back to
        // Vector3.one.
        var customScale = Vector3.one;
        var customRotation = Vector3.zero;
        var customHoldDistance = 1f;

        if (_eatenCustomScript != null)
        {
            if (_eatenCustomScript.CurrentScale != Vector3.zero)
                customScale = _eatenCustomScript.CurrentScale;

            customRotation = _eatenCustomScript.CustomRotation;
            customHoldDistance = _eatenCustomScript.CustomHoldDistance;    

            if (_eatenCustomScript.HasIdleAction)
            {
                // Stops an earlier idle loop before starting a new one, so repeated hold-outs
                // never run two loops at once.
                if (_heldItemIdleCoroutine != null)
                    StopCoroutine(_heldItemIdleCoroutine);

                _heldItemIdleCoroutine = StartCoroutine(HoldItemIdleAction());
            }
        }

        // Every held item except a Knife gets a ThrownObject. Init runs only when the component is
        // added here.
        if (_eatenThrownScript == null)
        {
            if (EatenObject.GetComponent<Knife>() == null)
            {
                _eatenThrownScript = EatenObject.GetComponent<ThrownObject>();
                if (_eatenThrownScript == null)
                {
                    _eatenThrownScript = EatenObject.AddComponent<ThrownObject>();
                    _eatenThrownScript.Init();
                }
            }
        }

        LeanTween.scale(EatenObject, customScale, 0.25f);
        
        EatenObject.transform.localRotation = Quaternion.Euler(customRotation);
        // Example: with customHoldDistance 1, the item sits 1 unit ahead of the player and 0.25
        // units up.
        EatenObject.transform.position = transform.position + transform.forward * customHoldDistance + Vector3.up * 0.25f;
        _eatenRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        foreach (var col in _eatenColliders)
            col.enabled = true;
    }

    /// <summary>
    /// Only forgets the item. Its parent, constraints and colliders are left as they are.
    /// </summary>
    public void ForceRemoveIfHolding(GameObject obj)
    {
        if(EatenObject == obj)
        {
            EatenObject = null;
            _eatenCustomScript = null;
            _eatenThrownScript = null;
            _holdingItemOut = false;
        }
    }

    Coroutine _heldItemIdleCoroutine;

    /// <summary>
    /// The cached wait lasts IdleDelay. After each wait, the item is checked again because it may
    /// have been spat out or removed meanwhile.
    /// </summary>
    IEnumerator HoldItemIdleAction()
    {
        if (_eatenCustomScript == null || !_eatenCustomScript.HasIdleAction)
            yield break;

        var wait = new WaitForSeconds(_eatenCustomScript.IdleDelay);

        while (_holdingItemOut)
        {
            yield return wait;

            if (_eatenCustomScript != null && _eatenCustomScript.HasIdleAction && _holdingItemOut)
                _eatenCustomScript.PerformIdleAction();
        }
    }

    /// <summary>
    /// Precondition: EatenObject is not null. Unparents the item and removes its constraints. With
    /// drop false, it leaves at 20 units/s along the player's forward axis.
    /// </summary>
    public void SpitOut(bool drop)
    {
        var hackSpitOutForce = 20f;

        EatenObject.transform.SetParent(null);

        InGameUI.Instance.SetControlPromptSet(IsHacking ? InGameUI.ControlPromptSet.Hacking : InGameUI.ControlPromptSet.Standard);

        SpitSound.PlaySound(transform.position);
        _eatenRigidbody.constraints = RigidbodyConstraints.None;
        if (!drop)
        {
            _eatenRigidbody.velocity = hackSpitOutForce * transform.forward;
        }

        _holdingItemOut = false;
        EatenObject = null;

        _eatenCustomScript = null;
        _eatenThrownScript = null;
    }

    private void Eat()
    {
        // Only one item at a time, and nothing can be swallowed while hiding.
        if (EatenObject != null || isHiding) return;

        // Sets bits 9, 11 and 12 and then inverts, so the cast hits every layer except those
        // three.
        int layerMask = 1 << 9;
        layerMask |= 1 << 11;
        layerMask |= 1 << 12;
        layerMask = ~layerMask;

        RaycastHit hit;

        // Checks a sphere of radius 0.22 swept 0.5 units forward. The hold label is shown on any
        // hit, even if the target is then refused.
        if (Physics.SphereCast(transform.position, 0.22f, transform.forward, out hit, 0.5f, layerMask))
        {
            InGameUI.Instance.SetHoldLabel(true);
            if (hit.rigidbody != null)
            {
                // can't eat at this mass...
                if (hit.rigidbody.mass >= MaxEatableMass)
                    return;

                if (hit.rigidbody.GetComponent<Uneatable>() != null)
                    return;

                EatenObject = hit.rigidbody.gameObject;

                _eatenRigidbody = hit.rigidbody;

                EatenObject.transform.SetParent(transform);

                _eatenCustomScript = EatenObject.GetComponent<CustomEatable>();

                // Over 0.25 s the item shrinks to zero and slides to the player's position, then
                // it is deactivated. HoldOut cancels this tween if it is still running.
                LeanTween.scale(hit.rigidbody.gameObject, Vector3.zero, 0.25f).setOnComplete(() => 
                {
                    EatenObject.SetActive(false); // invis thrown object when too small
                });
                LeanTween.move(hit.rigidbody.gameObject, transform.position, 0.25f)
                    .setEaseInQuad();

                // Colliders are switched off while the item is carried. HoldOut re-enables this
                // same array.
                _eatenColliders = EatenObject.GetComponentsInChildren<Collider>();
                foreach (var col in _eatenColliders)
                    col.enabled = false;

                SuckSound.PlaySound(transform.position);
                CleanUpFX.Play();
            }
        }
    }

    public void EatThief( Vector3 pos , GameObject thief )
    {
        // Leaves hacking first, so the meal plays at normal time scale.
        if (IsHacking)
            ToggleHacking(true);

        StartCoroutine(EatThiefCo(pos, thief));
    }

    /// <summary>
    /// Locks input for SuckThiefDur and jitters the player around the start point, then snaps back.
    /// Afterwards it destroys the thief, adds 0.35 energy and returns the pooled gib.
    /// </summary>
    IEnumerator EatThiefCo(Vector3 pos, GameObject thief)
    {
        FollowCamera.Instance.Shake(1.5f, 0.1f);

        MusicManager.Instance.KillSnapshot(0.1f, 1.35f);

        FollowCamera.Instance.temporaryLock = true;

        _rigidbody.velocity = Vector3.zero;

        var pooledGib = PoolController.GetFromPool(ThiefGib);

        pooledGib.position = transform.position + transform.forward * 0.3f;

        InputLocked = true;
        float timer = 0f;
        var startPos = transform.position;
        while (timer < SuckThiefDur)
        {
            timer += Time.deltaTime;
            // Each frame moves the player a Time.deltaTime fraction toward a random point within
            // ±1 on x and z. At 60 fps that is about 1.7% of the way.
            transform.position = Vector3.Lerp(transform.position, startPos + new Vector3(Random.Range(-1.0f, 1.0f), 0f, Random.Range(-1.0f, 1.0f)), Time.deltaTime);
            yield return null;
        }

        AchievementManager.Instance.SetAchievement(Achievement.ID.FirstBlood);
        AchievementManager.Instance.TrackAchievement(Achievement.ID.FiftyKills, 1);

        transform.position = startPos;

        InputLocked = false;

        thief.GetComponent<Thief>().Gib();
        Destroy(thief);

        UpdateEnergy(0.35f);

        FollowCamera.Instance.Shake(0.25f, 1.5f);
        FollowCamera.Instance.temporaryLock = false;

        PoolController.Repool(pooledGib);

        if (GameSystem.SpawnKnivesOnKill)
            GameSystem.Instance.SpawnKnife(transform.position);
    }

    /// <summary>
    /// LeftControl switches to the first-person camera. Arrow keys rotate the game camera by 10 per
    /// second of scaled time.
    /// </summary>
    private void CameraControls()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            GameSystem.Instance.DeactivateCurrentCamera();
            SetFPSCameraActive(true);
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            GameSystem.Instance.RotateCamera(-Time.deltaTime * 10);
        }

        else if (Input.GetKey(KeyCode.RightArrow))
        {
            GameSystem.Instance.RotateCamera(Time.deltaTime * 10);
        }
    }

    private void FreeMovementControls()
    {
        var verticalInput = PlayerInput.GetAxis("Move Vertical");
        // Velocity is overwritten every frame, so walking has no acceleration. Forward takes
        // priority over backward, and the stick needs more than 0.5 to count.
        if (CurrentMoveState == MovementState.FreeMoving || CurrentMoveState == MovementState.Idle)
        {           
            if (PlayerInput.GetButton("MoveForwardButton") || verticalInput > 0.5f)
            {
                CurrentMoveState = MovementState.FreeMoving;
                _rigidbody.velocity = transform.forward * _moveBaseSpeed;
            }

            else if (PlayerInput.GetButton("MoveBackwardButton") || verticalInput < -0.5f)
            {
                CurrentMoveState = MovementState.FreeMoving;
                _rigidbody.velocity = -transform.forward * _moveBaseSpeed;
            }
            else if(PlayerInput.GetButtonUp("MoveForwardButton") ||
                PlayerInput.GetButtonUp("MoveForwardButton") ||
                Mathf.Abs(verticalInput) < 0.5f)
            {
                _rigidbody.velocity = Vector3.zero;
                CurrentMoveState = MovementState.Idle;
            }

            //change speed
            if (CurrentMoveSpeed == MovemementSpeed.Base)
            {
                if (PlayerInput.GetButtonDown("Sprint"))
                {
                    _moveBaseSpeed = SprintSpeed;
                    isSprinting = true;
                    CurrentMoveSpeed = MovemementSpeed.Sprint;
                    InGameUI.Instance.SetSprintLabel(false);
                }
            }
            else if (CurrentMoveSpeed == MovemementSpeed.Sprint)
            {
                if (PlayerInput.GetButtonDown("Sprint"))
                {
                    _moveBaseSpeed = SneakSpeed;
                    isSprinting = false;
                    CurrentMoveSpeed = MovemementSpeed.Base;
                    InGameUI.Instance.SetSprintLabel(true);
                }
            }
        }

        // Sprint particles play while moving in Sprint mode, vent particles play while idle in
        // Sprint mode, and neither plays otherwise.
        if (CurrentMoveState != MovementState.Idle && CurrentMoveSpeed == MovemementSpeed.Sprint)
        {
            SprintParticle.Play();
            VentParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        else if (CurrentMoveState == MovementState.Idle && CurrentMoveSpeed == MovemementSpeed.Sprint)
        {
            SprintParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            VentParticle.Play();
        }
        else if (CurrentMoveSpeed != MovemementSpeed.Sprint)
        {
            SprintParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            VentParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.BackQuote))
            Debug.LogFormat("Movestate: {0}, Movespeed: {1}", CurrentMoveState, CurrentMoveSpeed);

#region left and right control
        // Turning works in every state except Ramming, including PrepareRam, so the player can
        // aim. The rate is 100 degrees/s, or 200 when idle.
        if (CurrentMoveState != MovementState.Ramming)
        {
            var rotationSpeed = 1f;
            if (CurrentMoveState == MovementState.Idle) rotationSpeed = 2;

            float horizontalRotation = PlayerInput.GetAxis("Rotate Horizontal");
            int directionalInput = 0;
            if (PlayerInput.GetButton("RotateLeftButton") || horizontalRotation < -0.5f)
                directionalInput = -1;
            else if (PlayerInput.GetButton("RotateRightButton") || horizontalRotation > 0.5f) 
                directionalInput = 1;
                        
            transform.Rotate(new Vector3(0f, directionalInput * Time.deltaTime * 100f * rotationSpeed, 0f));
        }
#endregion

        // Entering PrepareRam adds deltaTime here, and the block below adds it again in the same
        // frame. Example: at dt 0.02 the first frame reaches 0.04, so about 11 more frames are
        // needed before 0.25.
        if (CurrentMoveState != MovementState.PrepareRam && CurrentMoveState != MovementState.Ramming && 
            (PlayerInput.GetButtonUp("Charge") && _energyPercentage >= 1))
        {
            CurrentMoveState = MovementState.PrepareRam;
            InGameUI.Instance.SetControlPromptSet(InGameUI.ControlPromptSet.RamAiming);
            _prepareRamDelayTime += Time.deltaTime;
        }

        if (CurrentMoveState == MovementState.PrepareRam)
        {
            if (_prepareRamDelayTime < 0.25f)
            {
                _prepareRamDelayTime += Time.deltaTime;
            }
            else
            {
                // The setup runs once per aim and stops the player in place.
                if (!_prepareRamInit)
                {
                    _prepareRamInit = true;
                    ChargeSpeed = ChargeMaxSpeed;
                    _rigidbody.velocity = Vector3.zero;
                    TrailRenderer.enabled = true;
                    PowerParticle.Play();
                    ChargeSpeed = ChargeMaxSpeed;
                }

                // Any forward or backward input cancels aiming and returns to walking. ResetSpeed
                // lowers ChargeSpeed, so the launch check below fails in the same frame.
                if (PlayerInput.GetButton("MoveForwardButton") || PlayerInput.GetButton("MoveBackwardButton") || 
                    Mathf.Abs(verticalInput) > 0.5f)
                {
                    ResetSpeed();
                    InGameUI.Instance.SetControlPromptSet(InGameUI.ControlPromptSet.Standard);
                    CurrentMoveState = MovementState.FreeMoving;
                    _prepareRamDelayTime = 0;
                    _prepareRamInit = false;
                }

                if (PlayerInput.GetButtonUp("Charge") && ChargeSpeed >= ChargeMaxSpeed)
                {
                    CurrentMoveState = MovementState.Ramming;
                    CurrentMoveSpeed = MovemementSpeed.Ram;
                    InGameUI.Instance.SetControlPromptSet(InGameUI.ControlPromptSet.Standard);

                    // Clamped, so a full meter drops to 0.
                    UpdateEnergy(-1f);
                    _prepareRamDelayTime = 0;
                    _prepareRamInit = false;
                }
            }
        }

        if(Debug.isDebugBuild)
        {
            if(Input.GetKeyDown(KeyCode.P))
            {
                UpdateEnergy(1f);
            }

            if(Input.GetKeyDown(KeyCode.Alpha1))
            {
                Debug.LogFormat("Current Energy: {0}", _energyPercentage);
            }
        }

        // Latches: once any non-idle state is seen, it stays true.
        if (CurrentMoveState != MovementState.Idle)
            StartedMoving = true;
    }

    void FixedUpdate()
    {
        // Velocity is reapplied every physics step while ramming, so contacts cannot slow the ram.
        // The state stays Ramming until HitStop ends.
        if (CurrentMoveState == MovementState.Ramming)
            ChargeForward();
    }

    private void ToggleFPSCamera()
    {
        FPSCamera.gameObject.SetActive(!FPSCamera.gameObject.activeSelf);
    }

    public void SetFPSCameraActive(bool active)
    {
        FPSCamera.gameObject.SetActive(active);
    }

    /// <summary>
    /// Enters aiming. A ram that is running loses its velocity.
    /// </summary>
    private void Rotate()
    {
        if (CurrentMoveState == MovementState.Ramming)
        {
            _rigidbody.velocity = Vector3.zero;
        }

        CurrentMoveState = MovementState.PrepareRam;
    }

    private void InitiateCharge()
    {
        // A charge speed of 1 or less is replaced by the walking speed before ramming.
        if (ChargeSpeed <= 1)
        {
            ChargeSpeed = _moveBaseSpeed;
        }
        _rigidbody.angularVelocity = Vector3.zero;
        CurrentMoveState = MovementState.Ramming;
    }

    private void ChargeForward()
    {
        _rigidbody.velocity = transform.forward * ChargeSpeed;
    }

    /// <summary>
    /// Stops dead, clears charge and sets the Brakes state.
    /// </summary>
    private void Brakes()
    {
        ResetSpeed();
        CurrentMoveState = MovementState.Brakes;
        ChargeSpeed = 0;

        _rigidbody.velocity = Vector3.zero;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored while a thief meal locks input. Layer 13 is always ignored.
        if (InputLocked) return;

        if (collision.gameObject.layer == 13) return;

        // Static hits go straight to HandleCollision. Rigidbody hits go through PushObject, which
        // also ends in HandleCollision.
        if (collision.rigidbody == null)
        {
            HandleCollision();
            return;
        }

        PushObject(collision);
    }

    /// <summary>
    /// Precondition: collision.rigidbody is not null. A root on layer 12 with a Thief always has
    /// its joints pushed along the player's forward axis. Only a ram also hands the collision to
    /// the thief.
    /// </summary>
    public void PushObject(Collision collision)
    {
        if (InputLocked) return;

        if (collision.rigidbody.transform.root.gameObject.layer == 12)
        {
            var thief = collision.rigidbody.transform.root.GetComponent<Thief>();
            // send back joints
            if (thief != null)
            {
                if (CurrentMoveState == MovementState.Ramming)
                {
                    thief.HandleCollision(collision);
                }
                thief.PushAllJoints(transform.forward);
            }
        }

        HandleCollision();
    }

    public void HandleCollision()
    {
        // Only a ram reacts. Walking bumps change nothing here.
        if (CurrentMoveState != MovementState.Ramming) return;

        CollisionParticle.Play();
        _rigidbody.velocity = Vector3.zero;

        TrailRenderer.enabled = false;
        PowerParticle.Stop();

        _prepareRamDelayTime = 0;
        // HitStop reads the charge speed before it is cleared.
        StartCoroutine(HitStop());
        ChargeSpeed = 0;
    }

    IEnumerator HitStop()
    {
        // The body is frozen for HitStopTime in real time, so the 0.2 hacking time scale does not
        // lengthen the pause.
        _rigidbody.isKinematic = true;
        yield return new WaitForSecondsRealtime(HitStopTime);

        // Any live NPC within 1 unit that is not knocked down is blown away along the direction
        // from the player to it.
        foreach(var thief in NPCManager.liveNPCs)
        {
            var delta = thief.transform.position - transform.position;
            if(delta.magnitude < 1.0f && !thief.knockedDown )
            {
                thief.BlowAway(delta.normalized);
                Debug.Log("explode hit");
            }
        }

        _rigidbody.isKinematic = false;
        // Ends the ram. Speed mode returns to Base and walking speed follows isSprinting.
        CurrentMoveState = MovementState.Idle;
        CurrentMoveSpeed = MovemementSpeed.Base;
        _moveBaseSpeed = isSprinting ? SprintSpeed : SneakSpeed;

        if (_numHits > _maxHits)
            ResetSpeed();
    }

    /// <summary>
    /// Puts the charge back to walking speed, clears the hit count and turns off ram visuals.
    /// </summary>
    private void ResetSpeed()
    {
        ChargeSpeed = _moveBaseSpeed;
        _numHits = 0;

        TrailRenderer.enabled = false;
        PowerParticle.Stop();
        CurrentMoveSpeed = MovemementSpeed.Base;
    }

    /// <summary>
    /// With the defaults, blood adds 0.05 and a gib adds 0.1, so 20 blood chunks fill an empty
    /// meter. Other types give no energy but still play the effects.
    /// </summary>
    public void CollectDirt(Dirt.DirtType type)
    {
        if (type == Dirt.DirtType.blood)
            UpdateEnergy(_energyBloodChunk);
        else if (type == Dirt.DirtType.gib)
            UpdateEnergy(_energyThiefGib);

        CleaningParticle.Play();
        ZObjectMethods.Play(CleanSound, transform);
    }

    public void TakeDamage( Vector3 dir )
    {
        // At health 1 the hit is fatal. Health is not decremented, and _PreDeath makes Update hold
        // the player still.
        if (health - 1 <= 0)
        {
            Instance._PreDeath = true;
            FollowCamera.Instance.DeathZoom();   

            return;
        }

        health--;

        FollowCamera.Instance.Shake(0.3f, 0f);
        ZObjectMethods.Play(DamageSound, transform.position, 1f, 1f);

        var dmgParts = PoolController.GetFromPool(DamageParticles);
        dmgParts.position = transform.position;

        // Knockback of 5 units/s along dir, then a 1000-degree spin over 0.5 s while damagedLocked
        // blocks input for 0.45 s.
        _rigidbody.velocity = dir * 5f;

        LeanTween.rotateY(gameObject, 1000f, 0.5f).setEase(LeanTweenType.easeInOutQuad);

        StartCoroutine(DamageLockCo(dmgParts));
        InGameUI.Instance.UpdateHealth();
    }

    private IEnumerator DamageLockCo(Transform damageParticle)
    {
        damagedLocked = true;
        yield return new WaitForSeconds(0.45f);
        damagedLocked = false;

        PoolController.Repool(damageParticle);
    }

    [ContextMenu("Test Die FX")]
    public void Die()
    {
        Gibs.SetActive(true);
        // Detaching the gibs keeps them alive when the player object is destroyed. Each piece gets
        // 15 up plus up to ±10 on x and z.
        Gibs.transform.parent = null;

        var rbs = Gibs.GetComponentsInChildren<Rigidbody>();
        foreach (var rb in rbs)
        {
            rb.AddForce(Vector3.up * 15f + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)) * 10f, ForceMode.Impulse);
            rb.AddTorque(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 180f);
        }

        // Unity defers Destroy to the end of the frame, so the death sound below still reads a
        // valid position.
        Destroy(Player.Instance.gameObject);

        ZObjectMethods.Play(DeathSound, transform.position, 1f, 1f);
    }

    public void UpdateEnergy(float inc)
    {
        Debug.Log("Update energy: " + inc);

        // Example: 0.9 + 0.35 clamps to 1. During the final cleaning phase energy is always forced
        // to 0, whatever was added.
        _energyPercentage = Mathf.Clamp01(_energyPercentage + inc);

        if (GameSystem.Instance.IsFinalCleaningPhase)
            _energyPercentage = 0f;

        if (InGameUI.Instance != null)
        {
            // Ram controls show only at a full meter, which matches the >= 1 check that starts
            // aiming.
            InGameUI.Instance.ToggleRamControl(_energyPercentage >= 1f);
            InGameUI.Instance.UpdateBloodMeter(_energyPercentage);
        }
    }
}
