/*
 * Drives one thief NPC: it walks a Room's entrance and nodes on the NavMesh, scavenges at each
 * node, carries the loot back to spawn and then takes a new route from NPCManager or escapes when
 * none is left. It notices the player through a vision cone, a line-of-sight raycast and
 * HearSound, which raise Suspicion until it turns fully alert and chases and kicks. Each Update
 * recomputes deafBlind, runs perception and suspicion, sets agent speed and animator inputs, picks
 * finalMovePos and lets DistanceCheck fire state changes; StepCo, started by Init, repaths towards
 * finalMovePos. Hard collisions ragdoll it through KnockDown, which drops loot, hurts it and, if
 * Health reaches zero meanwhile, hands it to NPCManager as knocked out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Init must be called after Awake, because Awake reads the inspector references and registers the
/// threat slot that Update writes to every frame.
/// </summary>
public class Thief : MonoBehaviour
{
    [Header("Config")]
    public NavMeshAgent Agent;
    public Collider[] cols;
    public Joint[] joints;
    public Rigidbody[] rigids;
    public KillBox[] HitBoxes;
    public LayerMask KnockDownMask;
    public LayerMask KillMask;
    public GameObject Gibs;
    public Rigidbody parentBody;
    public Collider parentCollider;
    public Transform GibRoot;
    public Transform Head;
    /// <summary>
    /// Reused by StepCo for every path query, so no new path object is allocated each tick.
    /// </summary>
    private NavMeshPath CurrentPath;
    public GameObject blood;
    public RagdollHelper helper;
    public SkinnedMeshRenderer Rend;
    public bool isFemale;

    /// <summary>
    /// Editor-only setup that gathers the ragdoll parts under the Animator's second child, turns
    /// their colliders off so the ragdoll starts inactive, and gives every rigidbody a KillBox if
    /// it has none.
    /// </summary>
    [ContextMenu("Cache")]
    void CacheVariables()
    {

        // GetChild(1) is the second child, so the Animator object needs at least two children or
        // this throws.
        rigids = Anims.transform.GetChild(1).GetComponentsInChildren<Rigidbody>();
        cols = Anims.transform.GetChild(1).GetComponentsInChildren<Collider>();
        joints = Anims.transform.GetChild(1).GetComponentsInChildren<Joint>();
        foreach (var col in cols)
        {
            col.enabled = false;
        }
        foreach (var rb in rigids)
        {

            if (rb.GetComponent<KillBox>() == null)
                rb.gameObject.AddComponent<KillBox>().Init(this, KillMask);
        }

        // Searches the whole hierarchy, so it also finds the KillBoxes added just above.
        HitBoxes = GetComponentsInChildren <KillBox>();

    }

    [Header("UI")]
    public Image SuspicionMeter;
    public Image SpottingMeter;
    public Image HealthBar;
    public Image HealthBarBG;
    public Image ThreatIcon;
    [Header("Intelligence")]
    public float Suspicion; //If hits 100 sample alert  to  true
    /// <summary>
    /// Shown on SpottingMeter; it is set to 100 whenever something is spotted or heard and decays
    /// by 10 per second only once Suspicion is zero, the player is unseen and the thief is not
    /// searching.
    /// </summary>
    public float SpottingLevel;
    public bool SearchingForDistraction { get; set; }
    public bool playerIsThreat;
    public bool playerHidden;
    public bool attacking;
    float currentAngleToPlayer;
    float scaledAngle = 0;
    public bool playerInSight;
    public bool playerObscured;
    /// <summary>
    /// Multiplier on suspicionRateUp: 0 for a calm player, 3 when the player is a known threat or
    /// sprinting, 6 when ramming or holding an item, and forced back to 0 when line of sight is
    /// blocked.
    /// </summary>
    float playerActionScale;
    [Header("Sight")]
    public float MinVisionAngle = 25;
    public float MinSightDistance = 5;
    public Renderer VisionVis;
    public Color SeenConeColor;
    Color DefaultConeColor;
    Ray sightRay;
    RaycastHit sightHit;
    public Transform eyePos;
    public LayerMask lineOfSightLayers;
    public LayerMask ObscuringLayer;
    Vector3 normalisedFwd; //Stop the cone from spinning

    [Header("Attributes")]
    public float suspicionRateUp = 20;
    public float suspicionRateDown = 5;
    public float knockdownDuration = 5;
    public float Health = 100;

    [Header("State")]
    public bool JustHit = false;
    public State _state;
    /// <summary>
    /// Recomputed at the top of every Update from knockedDown and stunned; while true the thief
    /// sees, hears and moves nothing.
    /// </summary>
    public bool deafBlind;
    public float distToTarget;
    public Vector3 SearchLocation;
    public Vector3 finalMovePos;
    public bool stunned;
    /// <summary>
    /// Kept so a new Stun can stop the running timer and start a fresh one instead of stacking two.
    /// </summary>
    private Coroutine _stunCo;
    public bool slowed;
    public float timeSearching;
    public bool knockedDown;
    public float attackTimer;

    [Header("Looting")]
    public Renderer GenericLoot;
    public Transform PatrolTarget;
    public Room route;
    /// <summary>
    /// Index of the next patrol node; StartNewRoute resets it to 0 and MoveToNext advances it.
    /// </summary>
    public int nextNode;
    public int CachedEscapeWindowId;
    public bool LootCollected;
    public bool LootHeld;
    public Rigidbody LootRigid;
    public Collider LootCol;
    /// <summary>
    /// Parent and local offset of the loot captured in Awake, so ChangeLootState can snap the loot
    /// back onto the thief's body.
    /// </summary>
    Transform LootOrigin;
    Vector3 LootOriginPos;
    [Header("Sound Events")]
    public SoundAction KnockDownSound;
    public SoundAction MinceSound;
    public SoundAction AlertFullSound;
    public SoundAction SurpriseSound;
    public SoundAction HurtSound;
    public ZObject GiveUpSound;
    public ZObject PlayerCollision;
    public ZObject StandUpSound;
    public ZObject SlipSound;
    public ZObject Looting;
    public ZObject hurtScream;
    public ZObject hurtScreamFemale;

    public float currentKnockDuration;
    public float currentSlowDuration;
    float SearchThreat;
    float walkSpeed;
    float carrySpeed;
    float runSpeed;
    float searchSpeed;
    [Header("Animations")]
    public Animator Anims;
    public Vector3 currentVelocity;
    private Vector3 lastPosition;
    private Vector3 lastRotation;
    /// <summary>
    /// Slot in NPCManager.ThiefThreat that this thief writes its alert flag to.
    /// </summary>
    int threatSlot;
    public GameObject BloodFX;
    public ParticleSystem ChilledParticle;
    ZHandle lootHandle;
    /// <summary>
    /// Seconds spent chasing; only LosePlayer resets it, so several chases add up towards the 30 s
    /// achievement.
    /// </summary>
    float _chasingTime;
    /// <summary>
    /// Makes the louder surprise sound play once per climb past 50; it is cleared only when
    /// Suspicion would fall to zero.
    /// </summary>
    bool halfSuspicionTriggered;
    bool standingUp;

    /// <summary>
    /// looting and lookingForRoomba both stop the agent; searching walks to SearchLocation and
    /// fullyAlert runs at the player.
    /// </summary>
    public enum State
    {
        neutral,
        looting,
        searching,
        fullyAlert,
        lookingForRoomba,
    }

    void Awake()
    {
        // All other speeds derive from the agent's inspector speed; with 3.5 the thief runs at 7,
        // carries at 1.75 and searches at 5.25.
        walkSpeed = Agent.speed;
        runSpeed = walkSpeed * 2;
        carrySpeed = walkSpeed * 0.5f;
        searchSpeed = walkSpeed * 1.5f;
        CurrentPath = new NavMeshPath();

        NPCManager.ThiefThreat.Add(0);

        // threatSlot is the list count after adding, so it is one-based; every index into
        // NPCManager.ThiefThreat uses threatSlot - 1.
        threatSlot = NPCManager.ThiefThreat.Count;

        DefaultConeColor = VisionVis.material.GetColor("_Color");
        // The seen colour keeps its hue but uses 70 percent of the default cone's alpha.
        SeenConeColor.a = DefaultConeColor.a * 0.7f;

        helper.master = this;
        helper.ragdolled = false;

        // LootCol must already be assigned in the inspector, as its parent and local position are
        // read here.
        LootOrigin = LootCol.transform.parent;
        LootOriginPos = LootCol.transform.localPosition;
    }

    /// <summary>
    /// Places the thief at the route spawn and starts its path loop; StartNewRoute(false) keeps the
    /// given route and aims at its entrance unless its loot was already taken.
    /// </summary>
    public void Init(Room firstRoute)
    {
        route = firstRoute;
        StartNewRoute(false);
        transform.SetPositionAndRotation(route.Spawn.position, route.Spawn.rotation);
        Agent.enabled = true;
        // On this level the thief is hidden and dies to a single hit, since Health is set to 1.
        if (GameUI.InvisibleLevel)
        {
            Rend.enabled = false;
            HealthBar.enabled = false;
            HealthBarBG.enabled = false;
            VisionVis.enabled = false;
            SuspicionMeter.enabled = false;
            SpottingMeter.enabled = false;
            ThreatIcon.enabled = false;
            Health = 1;
        }

        if (GameUI.SmolLevel)
        {
            transform.localScale = Vector3.one * 0.5f;
        }

        GameSystem.Instance.ActivateClosestCamera(transform.position);

        StartCoroutine(StepCo());
        FollowCamera.Instance.Shake(0.1f, 0f);
    }

    /// <summary>
    /// Repoints the loot references at the route's current loot object, which may be one another
    /// thief dropped, and heads for spawn afterwards.
    /// </summary>
    void InitNewLoot()
    {
        LootCol = route.LootObj.GetComponent<Collider>();
        LootRigid = LootCol.GetComponent<Rigidbody>();
        GenericLoot = LootCol.GetComponent<Renderer>();
        PatrolTarget = route.Spawn;
    }
    /// <summary>
    /// Called at start with false and with true once loot reaches spawn; true first completes the
    /// old route, then draws a new one from NPCManager.
    /// </summary>
    void StartNewRoute(bool getNewRoute)
    {
        nextNode = 0;
        // Both flags are true only when the loot reached spawn while carried, so only a finished
        // delivery completes the route.
        if (LootHeld && LootCollected)
        {
            route.Completed();
        }
        // Clears both loot flags, so the check below depends only on route.LootCollected.
        ChangeLootState(false);

        if (getNewRoute)
        {
            route = NPCManager.GetRoute();
        }

        if (route != null)
        {
            print("Escape window " + route.EscapeWindowId);
            CachedEscapeWindowId = route.EscapeWindowId;
        }

        // No route left means nothing to steal, so the thief leaves the level and is destroyed.
        if (route == null)
        {
            Escape();
            return;
        }

        if (!LootCollected && route.LootCollected) //Another thief got there first
        {
            // The route's loot lies wherever another thief dropped it; LootCollected true with
            // LootHeld false makes Update steer to the loot and DistanceCheck pick it up.
            PatrolTarget = route.LootObj;
            LootCollected = true;
            InitNewLoot();
        }
        else  //loot is a go - go get it
        {
            PatrolTarget = route.entrance;
            if (getNewRoute)
            {
                // This sits inside the getNewRoute branch, so the second argument is always false
                // here.
                route.SpawnedOn(0f, !getNewRoute);
            }
        }
    }

    /// <summary>
    /// Attaches the loot to the thief (true) or resets it (false); both flags always take the same
    /// value, and the loot is shown only while carried.
    /// </summary>
    void ChangeLootState(bool pickedUp)
    {
        // Only the first pickup of a fresh loot switches to the nearest camera.
        if ((pickedUp && !LootCollected) && !LootHeld)
        {
            GameSystem.Instance.ActivateClosestCamera(transform.position);
        }
        LootHeld = pickedUp;
        LootCollected = pickedUp;
        if (pickedUp)
        {
            route.Loot();
        }
        GenericLoot.enabled = pickedUp;
        // Reparenting, disabling the collider and making it kinematic undo a drop, so the loot
        // rides on the thief again at its original offset.
        LootCol.transform.parent = LootOrigin;
        LootCol.enabled = false;
        LootRigid.isKinematic = true;
        LootCol.transform.localPosition = LootOriginPos;
    }

    /// <summary>
    /// LootCollected stays true while LootHeld becomes false, so Update targets the dropped loot
    /// and DistanceCheck picks it up once within 0.6 m.
    /// </summary>
    void DropLoot(Vector3 dir)
    {
        LootHeld = false;
        // Other thieves read route.LootObj in InitNewLoot, so the dropped loot becomes this
        // route's loot object.
        route.LootObj = LootCol.transform;
        LootCol.enabled = true;
        LootRigid.isKinematic = false;
        LootRigid.AddForce(dir, ForceMode.Impulse);
        LootCol.transform.parent = null;
    }
    /// <summary>
    /// Chooses the next PatrolTarget; reEnter true re-aims at the current node without advancing,
    /// as after an interrupted search.
    /// </summary>
    void MoveToNext(bool reEnter = false)
    {
        if (_state == State.fullyAlert || deafBlind)
        {

            return;
        }

        // Once loot is collected, only spawn matters, whatever nodes remain.
        if (LootCollected)
        {
            PatrolTarget = route.Spawn;
            return;
        }
        if (route.Nodes.Length > nextNode)
        {
            if (nextNode == -1)
            {
                PatrolTarget = route.entrance;
            }
            else
            {
                // Node indices above 4 all map to node 4; with seven nodes, indices 5 and 6 both
                // target node 4.
                PatrolTarget = route.Nodes[Mathf.Clamp(nextNode, 0, 4)];
                if (!reEnter)
                {
                    nextNode += 1;
                }
            }
        }
        else
        {
            // All nodes visited: with three nodes, after scavenging at node 2 nextNode is 3, so
            // this branch runs, and standing within 0.5 m the thief takes the loot and heads to
            // spawn.
            if (distToTarget < 0.5f && !reEnter)
            {
                ChangeLootState(true);
                PatrolTarget = route.Spawn;

            }
        }
    }



    /// <summary>
    /// Stands still looking around for 3 to 4 s; the guard stops a second copy while one already
    /// runs.
    /// </summary>
    IEnumerator StopAndSearchSourceOfSound()
    {
        if (_state == State.lookingForRoomba)
            yield break;

        Debug.Log("starting Search");

        _state = State.lookingForRoomba;
        Anims.SetBool("looking", true);
        float timer = UnityEngine.Random.Range(3f, 4f);
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // While the player is hidden the timer keeps running even if the thief is stunned or
            // its state changes.
            if (!playerHidden)
            {
                // A SpotSomething during the search moves the state to searching, which ends this
                // loop early and lets ExitSearch keep that state.
                if (deafBlind || _state != State.lookingForRoomba)
                {
                    Debug.Log("break search early  timer - " + timer);
                    ExitSearch();
                    yield break;
                }
            }

            yield return null;
        }
        // The give-up sound plays only when the full time ran out.
        ExitSearch();
        GiveUpSound.Play(transform.position);
        Debug.Log("Exiting search normally");
    }

    /// <summary>
    /// Only a searching state survives; every other state, fullyAlert included, becomes neutral
    /// before the thief re-aims at its current node.
    /// </summary>
    void ExitSearch()
    {
        Anims.SetBool("looking", false);
        if (_state != State.searching)
        {
            _state = State.neutral;
        }
        MoveToNext(true);
    }

    /// <summary>
    /// Arriving at the entrance just advances to the first node; at a node the thief loots for 5 to
    /// 6 s before moving on.
    /// </summary>
    IEnumerator Scavenge()
    {
        if (PatrolTarget == route.entrance)
        {
            MoveToNext();
            yield break;
        }

        _state = State.looting;
        Anims.SetBool("Searching", true);
        lootHandle = Looting.Play(transform.position);
        float timer = UnityEngine.Random.Range(5f, 6f);
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // An early exit leaves nextNode unchanged and the state neutral, so DistanceCheck
            // restarts Scavenge once the thief stands within 0.4 m of the node again.
            if (deafBlind || playerInSight || _state != State.looting)
            {
                Debug.Log("breaking scavage EARLY");
                ExitScavenge();
                yield break;
            }

            yield return null;
        }
        ExitScavenge();
        MoveToNext();
    }
    /// <summary>
    /// Stops the looting sound handle started in Scavenge.
    /// </summary>
    void ExitScavenge()
    {
        Anims.SetBool("Searching", false);
        if (_state != State.searching)
        {
            _state = State.neutral;
        }
        lootHandle.Stop();
    }


    public void Shower(bool start)
    {
        Anims.SetBool("agony", start);
    }

    public void BlowAway(Vector3 _direction)
    {
        TrapKnockDown(_direction);
    }
    public void SlipOver()
    {
        StartCoroutine(SlipCo());
    }
    /// <summary>
    /// The 0.55 s slip animation plays before the ragdoll takes over with no push direction.
    /// </summary>
    IEnumerator SlipCo()
    {
        FollowCamera.Instance.Shake(0.1f, 0.2f);
        Anims.SetBool("Slip", true);
        SlipSound.Play(transform.position);
        yield return new WaitForSeconds(0.55f);
        TrapKnockDown(Vector3.zero);
        Anims.SetBool("Slip", false);
    }
    void TrapKnockDown(Vector3 direction)
    {
        StartCoroutine(KnockDown(direction));
    }

    /// <summary>
    /// Restarting keeps only one StunLock running, so the newest stun sets the end time.
    /// </summary>
    public void Stun()
    {
        if (_stunCo != null)
        {
            StopCoroutine(_stunCo);
        }
        _stunCo = StartCoroutine(StunLock());

    }
        
    /// <summary>
    /// Set while the freezing source is applied; FreezeCo's slow timer counts down only once it is
    /// cleared.
    /// </summary>
    public bool chilled = false;
    /// <summary>
    /// Only a first freeze starts FreezeCo; every other call, including a repeat freeze while still
    /// chilled, clears chilled and starts the 4 s countdown.
    /// </summary>
    public void Freeze(bool enter)
    {
        if (enter && !slowed && !chilled)
        {

            StartCoroutine(FreezeCo());
        }
        else
        {
            chilled = false;
        }
    }

    IEnumerator FreezeCo()
    {
        chilled = true;
        slowed = true;
        Rend.material.SetFloat("_FrostStrength", 1);
        ChilledParticle.Play();
        currentSlowDuration = 4;
        while(currentSlowDuration > 0)
        {
            // Time runs down only after Freeze clears chilled, so the slow lasts 4 s past that
            // point.
            if (!chilled)           
                currentSlowDuration -= Time.deltaTime;
            
            yield return null;
        }
        ChilledParticle.Stop();
        Rend.material.SetFloat("_FrostStrength", 0);
        slowed = false;
    }

    IEnumerator StunLock()
    {
        Anims.SetBool("stunned", true);
        stunned = true;
        // Deaf and blind for 3 to 4 s.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 4f));
        stunned = false;
        Anims.SetBool("stunned", false);
    }

    // Update is called once per frame
    /// <summary>
    /// PlayerSpotting  
    /// </summary>
    void Update()
    {

        // Game over stops perception and chasing, but movement and animation still update.
        bool gameOver = GameSystem.Instance.GameOver;

        //state of being for unarmed knock down fall

        deafBlind = false;
        if(knockedDown || stunned)
        {
            deafBlind = true;
        }

        if (!gameOver)
        {
            ConeChecks();
            UpdateSuspicion();
        }
        playerHidden = Player.Instance.isHiding;
        // The slot reads 1 only while fully alert and not deafBlind; a stunned or knocked-down
        // chaser counts as no threat.
        NPCManager.ThiefThreat[threatSlot - 1] = _state == State.fullyAlert ? deafBlind ? 0 : 1 : 0;
        // Base speed by priority: running when alert, carrying speed with loot in hand, otherwise
        // walking.
        Agent.speed = _state == State.fullyAlert ? runSpeed : LootCollected && LootHeld ? carrySpeed : walkSpeed;

        // Looting, looking around, being disabled or kicking stop the agent.
        if (_state == State.looting || _state == State.lookingForRoomba || deafBlind || attacking)
        {
            Agent.speed = 0;
        }

        // Checked after the zeroing above, so a slowed thief moves at carrying speed even while
        // looting or looking, though not while kicking.
        if (currentSlowDuration > 0 && !attacking)
        {
            Agent.speed = carrySpeed;
        }

        // Stops the agent within 0.2 m of its target to avoid jitter on arrival.
        if (distToTarget < 0.2f)
            Agent.speed = 0;


        // Applied last, so it doubles whichever speed was chosen, such as 3.5 becoming 7.
        if (GameUI.SmolLevel)
        {
            Agent.speed *= 2f;
        }

        HealthBar.fillAmount = Health / 100f;


        // Yaw change in degrees since the last LateUpdate, used directly as the animator's turning
        // input without dividing by time.
        currentVelocity.x = transform.localEulerAngles.y - lastRotation.y;
        currentVelocity.z = Mathf.Clamp01(Agent.velocity.magnitude);

        float moveScale = _state == State.fullyAlert ? 2 : 1;

        Anims.SetFloat("moveZ",
                       moveScale * currentVelocity.z);
        Anims.SetFloat("moveX", moveScale * currentVelocity.x);
        // Animator layer 1 is fully weighted only while loot is carried.
        Anims.SetLayerWeight(1, LootHeld ? 1 : 0);

        // Each later assignment overrides the earlier: patrol target, then search location, then
        // dropped loot, then the player while alert.
        finalMovePos = PatrolTarget.position;

        if (_state == State.searching)
        {
            finalMovePos = SearchLocation;
        }

        if (LootCollected && !LootHeld)
        {
            finalMovePos = LootCol.transform.position;
        }
        if (_state == State.fullyAlert && !gameOver)
        {
            finalMovePos = Player.Instance.transform.position;
        }

        // Runs last so it measures against the target chosen this frame.
        DistanceCheck();
    }

    /// <summary>
    /// Every other live NPC within 7 m is pushed to full suspicion, which turns it alert in its
    /// next UpdateSuspicion unless it is disabled or the player is hidden.
    /// </summary>
    void AlertOthers()
    {
        foreach (var npc in NPCManager.liveNPCs)
        {
            if (npc == this)
                continue;

            var dist = Vector3.Distance(transform.position, npc.transform.position);
            if(dist < 7)
            {
                npc.AlertFull();
            }
        }
    }

    public void AlertFull()
    {
        Debug.Log("Saw Something Serious");
        SpottingLevel = 100;
        Suspicion = 100;
    }

    /// <summary>
    /// Measures horizontal distance only, with y flattened to 0, then fires the arrival behaviour
    /// for the current state.
    /// </summary>
    void DistanceCheck()
    {
        var me = new Vector3(transform.position.x, 0, transform.position.z);
        var target = new Vector3(finalMovePos.x, 0, finalMovePos.z);

        distToTarget = Vector3.Distance(me, target);


        // The distance still updates while disabled so Update's speed check stays current, but no
        // state change happens.
        if (deafBlind) return;
        if(_state == State.fullyAlert)
        {

            if (!attacking)
                attackTimer += Time.deltaTime;

            // In kicking range the thief attacks once attackTimer exceeds 1.4 s; AttackCo resets
            // the timer, spacing kicks about 1.4 s of non-attacking time apart.
            if(distToTarget < .5)
            {
                if(attackTimer > 1.4f)
                    StartCoroutine(AttackCo());

                return;
            }
            _chasingTime += Time.deltaTime;
            if (_chasingTime >= 30f)
            {
                AchievementManager.Instance.SetAchievement(Achievement.ID.Chase);
            }
            return;
        }


        // Arrival means within 0.6 m; the branches below are tried in order and the first match
        // wins.
        if (distToTarget > .6f)
            return;

        else if (LootCollected && !LootHeld)
        {
            ChangeLootState(true);
        }
        else if (_state == State.searching)
        {
            // The distraction flag makes arrival stun the thief for 3 to 4 s; the state stays
            // searching, so afterwards the next arrival check starts a normal look-around.
            if (SearchingForDistraction)
            {
                Stun();
                SearchingForDistraction = false;
                return;
            }
            StartCoroutine(StopAndSearchSourceOfSound());
        }
        else if (LootCollected && LootHeld)
        {
            // Reached spawn carrying loot, so the route is finished and a new one is taken.
            StartNewRoute(true);
        }
        else if (distToTarget > .4)
        {

            return;
        }
        else if (_state == State.neutral)
        {
            StartCoroutine(Scavenge());
        }

    }

    /// <summary>
    /// The ray reaches at most MinSightDistance, so a player farther away, or not on
    /// lineOfSightLayers, counts as obscured.
    /// </summary>
    void PlayerObscuredCheck()
    {
        sightRay.origin = eyePos.position;
        sightRay.direction = Player.Instance.transform.position - eyePos.position;
        if (Physics.Raycast(sightRay, out sightHit, MinSightDistance, lineOfSightLayers))
        {
            // Layer 9 is the layer OnCollisionEnter also treats as the player.
            if (sightHit.collider.gameObject.layer == 9)
            {
                //Hit player -> line of sight
                playerObscured = false;
            }
            else
            {
                playerObscured = true;
            }
        }
        else
        {
            playerObscured = true;
        }

    }
    /// <summary>
    /// Decides playerInSight from distance, angle and player behaviour, and recolours the cone.
    /// </summary>
    void ConeChecks()
    {

        VisionVis.enabled = !deafBlind;
        if (deafBlind)
        {
            playerInSight = false;
            playerObscured = true;
            return;
        }

        //If the player is doing things nearby the cone should scale and detection should heighten 
        playerActionScale = playerIsThreat ? 3 : 0;
        if (Player.Instance.IsActivelySprinting)
        {
            playerActionScale = 3f;
        }
        if (Player.Instance.CurrentMoveSpeed == Player.MovemementSpeed.Ram || Player.Instance.IsHoldingItemOut)
        {
            playerActionScale = 6;
        }



        PlayerObscuredCheck();

        // A blocked line of sight cancels any behaviour bonus, so the default branch below can no
        // longer spot the player.
        if (playerObscured)
        {
            playerActionScale = 0;
        }

        //calculate cone logic
        var flatForward = Head.forward;
        flatForward.y = 0;
        flatForward = flatForward.normalized;

        // Blends towards the head's flat forward at a rate of 2 per second, so the cone lags the
        // head's motion.
        normalisedFwd = Vector3.Slerp(normalisedFwd, flatForward, Time.deltaTime * 2f);

        var directionToPlayer = (Player.Instance.transform.position - transform.position).normalized;
        currentAngleToPlayer = Vector3.Angle(normalisedFwd, directionToPlayer);
        float distance = Mathf.Clamp(Vector3.Distance(transform.position, Player.Instance.transform.position), 0, MinSightDistance);
        // The cone narrows with distance; with MinVisionAngle 25 the half-angle is 5° at 5 m, 25°
        // at 1 m and 50° at 0.5 m.
        scaledAngle = MinVisionAngle / distance;

        playerInSight = false;
       
        //Default
        if (currentAngleToPlayer <= scaledAngle)
        {
            //within cone
            if (playerActionScale > 0)
            {
                // Distance is clamped to MinSightDistance, so a player at or beyond that range
                // never counts as seen.
                playerInSight = distance < MinSightDistance;
                if (playerHidden)
                    playerInSight = false;
                if (_state != State.fullyAlert && playerInSight)
                {
                    SpotSomething(Player.Instance.transform.position);
                }
            }

            // While searching or looking around, SearchThreat from the previous frame is above
            // zero, and any unhidden player in the cone and in range is seen, whatever
            // playerActionScale is.
            if (distance < MinSightDistance && SearchThreat > 0 && !playerHidden)
                playerInSight = true;

        }

        // The cone visual points against the smoothed forward.
        VisionVis.transform.forward = -normalisedFwd;
        VisionVis.material.SetColor("_Color", playerInSight ? SeenConeColor : _state == State.fullyAlert ? SeenConeColor : DefaultConeColor);

    }

    /// <summary>
    /// Sets the search point; an already searching thief only updates its location, and an alert
    /// one keeps chasing.
    /// </summary>
    void SpotSomething(Vector3 location)
    {
        SpottingLevel = 100f;
        SearchLocation = location;
        if (_state != State.searching && _state != State.fullyAlert)
        {
            //transition into searching state.

            _state = State.searching;
        }
    }

    /// <summary>
    /// Raises Suspicion while the player is seen and lowers it otherwise, then updates both meters.
    /// </summary>
    void UpdateSuspicion()
    {
        SuspicionMeter.fillAmount = 0;
        if (deafBlind)
        {
            return;
        }
        //Suspicion Increases when player is seen.             
        float delta = 0;
        // Extra suspicion per second while seen: 5 when searching, 20 when looking around, 0
        // otherwise.
        if (_state == State.searching)
        {
            SearchThreat = 5;
        }
        else if (_state == State.lookingForRoomba)
        {
            SearchThreat = 20;
        }
        else
        {
            SearchThreat = 0;
        }

        // Seen while neutral and sprinting gives 0 + 20 × 3 = 60 per second, reaching 100 in about
        // 1.7 s; unseen it falls 5 per second, 100 to 0 in 20 s; fully alert it does not change.
        if (_state != State.fullyAlert)
            delta = (playerInSight ? SearchThreat + suspicionRateUp * playerActionScale : -1 * suspicionRateDown) * Time.deltaTime;
   
        // The soft sound plays whenever Suspicion rises from exactly zero.
        if (Suspicion + delta > 0)
        {
            //was 0 
            if (Suspicion == 0)
            {
                SurpriseSound.Sound.Play(transform.position, 0.5f);
            }
            //is going over 50

            if (Suspicion + delta >= 50 & !halfSuspicionTriggered)
            {
                SurpriseSound.Sound.Play(transform.position);
                halfSuspicionTriggered = true;
            }
        }
        else
        {
            halfSuspicionTriggered = false;
        }

        Suspicion += delta;
        // A hidden player blocks the alert even at full Suspicion; the value is clamped
        // afterwards.
        if (Suspicion >= 100 && _state != State.fullyAlert && !playerHidden)
        {
            BecomeAlert();
        }
        Suspicion = Mathf.Clamp(Suspicion, 0, 100);
        SpottingLevel = Mathf.Clamp(SpottingLevel, 0, 100);

        if (Suspicion <= 0 && !playerInSight && _state != State.searching)
        {
            SpottingLevel -= Time.deltaTime * 10;
        }

        // The meter shows full and red when alert, orange above 60, yellow otherwise.
        SuspicionMeter.fillAmount = _state == State.fullyAlert ? 1 : Suspicion * 0.01f;

        if(_state == State.fullyAlert)
        {
            SuspicionMeter.color = Color.red;
        }
        else if(Suspicion > 60)
        {
            SuspicionMeter.color = (Color.yellow + Color.red) * 0.5f;
        }
        else
        {
            SuspicionMeter.color = Color.yellow;
        }


        if (!GameUI.InvisibleLevel)
            SpottingMeter.fillAmount = SpottingLevel * 0.01f;
    }

    /// <summary>
    /// Setting playerIsThreat keeps playerActionScale at least 3 in later cone checks, so the
    /// player stays easy to see.
    /// </summary>
    void BecomeAlert()
    {
        //Change state into sprinting towards player to knock out.
        _state = State.fullyAlert;

        playerIsThreat = true;
        if (!GameUI.InvisibleLevel)
            ThreatIcon.enabled = true;
        AlertFullSound.PlaySound(transform.position);
        // The player's position at this moment is kept as the place to search later.
        SearchLocation = Player.Instance.transform.position;
    }
    /// <summary>
    /// Repaths every 0.1 s until the thief is destroyed; during game over the last computed path is
    /// reassigned.
    /// </summary>
    IEnumerator StepCo()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if(!GameSystem.Instance.GameOver)
                NavMesh.CalculatePath(transform.position, finalMovePos, NavMesh.AllAreas, CurrentPath);

            if (Agent.isActiveAndEnabled)
            {
                // Assigning a path while crossing an off-mesh link could cut the traversal short,
                // so it is skipped then.
                if (!Agent.isOnOffMeshLink)
                {
                    Agent.path = CurrentPath;
                }
            }
        }
    }

    /// <summary>
    /// The timer resets even when a kick is already running; while attacking is true the agent
    /// stands still for 1.5 s.
    /// </summary>
    IEnumerator AttackCo()
    {
        attackTimer = 0;

        if (attacking)
        {
            yield break;
        }
        Debug.Log("starting attack");
        attacking = true;
        // Integer Random.Range excludes the upper bound, so kickVar is 0, 1 or 2.
        Anims.SetFloat("kickVar", UnityEngine.Random.Range(0, 3));
        Anims.SetTrigger("kick");
        yield return new WaitForSeconds(1.5f);
        attacking = false;
    }

    /// <summary>
    /// Damages the player along the thief's facing only when within 0.5 m, able to act and fully
    /// alert.
    /// </summary>
    public void AttemptToDealDamage()
    {
        if(distToTarget < .5f && !deafBlind) {


            if(_state == State.fullyAlert)
            {
                Player.Instance.TakeDamage(transform.forward);
            }

        }
    }

    void LateUpdate()
    {

        // Stored after all updates so the next frame's Update can compute the yaw change.
        lastPosition = transform.position;
        lastRotation = transform.localEulerAngles;
        // Cleared every frame and set only by OnDrawGizmosSelected, so the OnGUI overlay shows
        // only while this thief is selected in the editor.
        debugging = false;

        // ConeChecks turns the cone back on each frame, so this hides it again on the invisible
        // level.
        if (GameUI.InvisibleLevel)
            VisionVis.enabled = false;
    }

    /// <summary>
    /// A heard sound is ignored while disabled or already chasing; otherwise it sends the thief to
    /// search at its source.
    /// </summary>
    public void HearSound(float increment, Vector3 attractLocation)
    {
        if (deafBlind)
            return;

        if (_state == State.fullyAlert)
            return;

        SpottingLevel += increment;
        SpotSomething(attractLocation);
    }


    /// <summary>
    /// Integer division sets one blood drop per 5 damage: 20 gives 4, 1000 gives 200, and negative
    /// damage gives none.
    /// </summary>
    private void Hurt(int damage, Vector3 position, Vector3 dir)
    {
        Health -= damage;
        var bloodDropCount = damage / 5;

        for (int i = 0; i < bloodDropCount; i++)
        {
            var gib = PoolController.GetFromPool(blood).GetComponent<Rigidbody>();
            gib.transform.position = GibRoot.position + new Vector3(
                UnityEngine.Random.Range(0f, 0.25f), 1, UnityEngine.Random.Range(0f, 0.25f)
                );
            gib.AddForce(UnityEngine.Random.onUnitSphere * 4, ForceMode.Acceleration);
            gib.transform.parent = GameSystem.Instance.transform;
        }

        var fx = PoolController.GetFromPool(BloodFX);
        fx.position = position;
        fx.forward = dir;
        HurtSound.PlaySound(transform.position);


        if (isFemale)
            hurtScreamFemale.PlayDelayed(GibRoot, 0.3f);
        else
            hurtScream.PlayDelayed(GibRoot, 0.3f);

        FollowCamera.Instance.Shake(0.3f, 0.3f);
        // Run on GameSystem, as the thief may be destroyed before the second is up.
        GameSystem.Instance.StartCoroutine(RepoolParticles(fx));
    }
    IEnumerator RepoolParticles(Transform bloodTransform)
    {
        yield return new WaitForSeconds(1);
        PoolController.Repool(bloodTransform);
    }
    [ContextMenu("Test Knockdown")]
    void Knock()
    {
        StartCoroutine(KnockDown(Vector3.zero));
    }

    /// <summary>
    /// A second knockdown while down only extends the first, and one arriving while standing up is
    /// ignored.
    /// </summary>
    IEnumerator KnockDown(Vector3 dir)
    {

        if (knockedDown)
        {
            ExtendKnockDown(dir);
            yield break;
        }

        if (standingUp)
        {
            yield break;
        }


        if (LootCollected && LootHeld)
        {
            DropLoot(dir);
        }
        currentKnockDuration = knockdownDuration;
        knockedDown = true;
        Agent.enabled = false;
        // Force equals the length of dir and the push follows its direction, so each limb gets an
        // impulse equal to dir.
        RagdollToggle(dir.magnitude * 1, dir, false);
        float time = 0;
        while (time < currentKnockDuration)
        {
            time += Time.deltaTime;
            // Health is checked every frame while down; each ragdoll hit costs 20, so from 100 the
            // fifth hit within one knockdown knocks the thief out for good.
            if (Health <= 0)
            {
                NearDeath();
                yield break;
            }
            yield return null;
        }

        // Moves the root to where the ragdoll lies before physics is turned off, so the thief
        // stands up there.
        RagdollPositionFix();
        RagdollToggle(0, Vector3.zero, true);
        time = 0;
        standingUp = true;
        StandUpSound.Play(transform.position);

        // Waits for the helper's blend back to animation plus a 0.25 s margin before the agent
        // takes over.
        while (time < helper.ragdollToMecanimBlendTime + 0.25f)
        {
            time += Time.deltaTime;
            yield return null;
        }
        standingUp = false;
        Agent.enabled = true;
        knockedDown = false;
        currentKnockDuration = 0;
        // Getting up leaves the thief fully spotting and 25 more suspicious, and a non-alert thief
        // looks around where it fell.
        SpottingLevel = 100;
        Suspicion += 25;
        if (_state != State.fullyAlert)
        {
            SearchLocation = transform.position;
            deafBlind = false;
            StartCoroutine(StopAndSearchSourceOfSound());
        }
    }
    /// <summary>
    /// Once unparented, GibRoot's local position equals its world position, which becomes the root
    /// position before GibRoot is put back at zero under the Animator.
    /// </summary>
    void RagdollPositionFix()
    {
        GibRoot.parent = null;
        transform.position = GibRoot.localPosition;
        GibRoot.parent = Anims.transform;
        GibRoot.localPosition = Vector3.zero;
    }

    /// <summary>
    /// kinematic false switches to ragdoll and costs 20 Health; true returns to animation with the
    /// limbs kinematic and their colliders off.
    /// </summary>
    void RagdollToggle(float forcePower, Vector3 direction, bool kinematic, bool extend = false)
    {
        if (!kinematic)
        {
            Hurt(20, GibRoot.position + Vector3.up, direction.normalized);


        }

        helper.ragdolled = !kinematic;

        if (Anims.enabled)
        {
            // Hips facing upward pick the stand-up-from-back trigger.
            if (Anims.GetBoneTransform(HumanBodyBones.Hips).forward.y > 0)
                Anims.SetTrigger("StandUpBack");
            else
                Anims.SetTrigger("StandUp");
        }

        foreach (Collider col in cols)
        {
            col.enabled = !kinematic;
        }
        foreach (Rigidbody rigidbody in rigids)
        {
            rigidbody.isKinematic = kinematic;
            rigidbody.AddForce(direction.normalized * forcePower, ForceMode.Impulse);
        }
        // The capsule collider and body are the opposite of the limbs, so only one set collides at
        // a time.
        parentCollider.enabled = kinematic;
        parentBody.isKinematic = kinematic;


        // Extensions skip HitDelay, so hitboxes keep their current state.
        if (!extend)
        {
            StartCoroutine(HitDelay(kinematic));
        }
    }

    /// <summary>
    /// Only acts while the Animator is disabled; it adds another push and another 20 damage and
    /// resets the knockdown limit to knockdownDuration.
    /// </summary>
    public void ExtendKnockDown(Vector3 direction, float force = 5f)
    {
        if (currentKnockDuration < 0)
            return;

        if (Anims.enabled)
            return;

        currentKnockDuration = knockdownDuration;
        if (playerInSight)
        {
            playerIsThreat = true;
        }
        RagdollToggle(force, direction, false, true);
    }

    private void OnCollisionEnter(Collision col)
    {

        if (GameSystem.Instance.GameOver)
            return;

        // Collisions are ignored for 0.2 s after each ragdoll toggle.
        if (JustHit)
            return;

        // Only layers in KnockDownMask can affect the thief.
        if ((KnockDownMask.value & (1 << col.gameObject.layer)) == 0) //Layer not on mask
            return;

        if (col.gameObject.layer == 9)
        {
            //player is hurting me
            if (Player.Instance.CurrentMoveState == Player.MovementState.Ramming)
            {
                //vice versa
            }
            else
            {
                HandleCollision(col, true);
            }
        }
        else
        {
            //is not player

            if (knockedDown)
            {
                //is a npc
                if (col.rigidbody.transform.root.gameObject.layer == 12 || col.rigidbody.transform.root.gameObject.layer == 11)
                    return;
            }

            HandleCollision(col);
        }
    }
    public void HandleCollision(Collision collision, bool playerBump = false, bool playerCharge = false)
    {



        // The push runs against the collision impulse; a player charge instead uses the player's
        // facing scaled by the impulse size.
        var dirToCollision = -collision.impulse;


        var mag = collision.impulse.magnitude;

        if (playerCharge)
        {
            dirToCollision = Player.Instance.transform.forward * mag;
        }

        // Impulse magnitude 9 or more knocks the thief down, so 12 ragdolls it with a push of 12,
        // while 5 from a player bump only makes it trip.
        if (mag >= 9 || playerCharge)
        {

            AlertOthers();
            KnockDownSound.Sound.Play(transform.position);
            StartCoroutine(KnockDown(dirToCollision));
            if (!playerCharge)
            {
                var thrownObj = collision.gameObject.GetComponent<ThrownObject>();
                if (thrownObj != null)
                {
                    thrownObj.Disappear();
                }
            }
            else
            {
                PlayerCollision.Play();
            }
        }
        else if (_state != State.fullyAlert && playerBump && !justTripped)
        {
            //being bumped into tripping over something should cause a small alert
            Anims.SetTrigger("trip");
            // A trip adds 10 suspicion and starts a 0.5 s cooldown before another trip can
            // register.
            Suspicion += 10;
            SpottingLevel = 100;
            StartCoroutine(LightCollisionDelay());
        }

    }

    /// <summary>
    /// VelocityChange ignores mass, so every ragdoll part gains the same velocity of three times
    /// dir.
    /// </summary>
    public void PushAllJoints(Vector3 dir)
    {
        foreach (var rb in rigids)
        {
            rb.AddForce(dir * 3, ForceMode.VelocityChange);
        }
    }

    bool justTripped;

    IEnumerator LightCollisionDelay()
    {
        justTripped = true;
        yield return new WaitForSeconds(0.5f);
        justTripped = false;
    }

    /// <summary>
    /// Halves the pressure by taking 50 suspicion and returns to searching, then starts looking
    /// around where the thief stands.
    /// </summary>
    public void LosePlayer()
    {
        //just go back to where you were - "search" basically
        Suspicion -= 50;
        _state = State.searching;
        _chasingTime = 0;
        StartCoroutine(StopAndSearchSourceOfSound());
    }

    /// <summary>
    /// A second call within the 0.2 s window returns at once and does not toggle the hitboxes.
    /// </summary>
    IEnumerator HitDelay(bool kinematic)
    {
        if (JustHit)
            yield break;

        JustHit = true;
        yield return new WaitForSeconds(0.2f);
        foreach (var hitbox in HitBoxes)
        {
            if (hitbox != null)
                hitbox.enabled = !kinematic;
        }
        JustHit = false;
    }
    public bool dead { get;  set; }
    public void Gib()
    {
        // The bound is redrawn every iteration, so the loop spawns 6 or 7 gibs in front of the
        // player.
        for (int i = 0; i < UnityEngine.Random.Range(6, 8); i++)
        {
            var gib = PoolController.GetFromPool(Gibs).GetComponent<Rigidbody>();
            gib.transform.position = Player.Instance.transform.position + (Vector3.up * 0.25f) + (Player.Instance.transform.forward * .4f);
            var random = UnityEngine.Random.insideUnitSphere;
            gib.AddForce(new Vector3(random.x, 1, random.z) * UnityEngine.Random.Range(1f, 1.5f), ForceMode.Impulse);
            gib.AddTorque(UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(10f, 15f), ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Removing the helper leaves the ragdoll down; the route returns to NPCManager for another
    /// thief.
    /// </summary>
    void NearDeath()
    {
        Debug.Log("Thief near death, permanently stunned");
        Destroy(helper);
        NPCManager.ReAddRoute(route);
        NPCManager.KnockOutNPC(this);
    }

    public void Instakill()
    {
        Hurt(1000, GibRoot.position + Vector3.up, Vector3.zero);
    }

    /// <summary>
    /// The dead flag makes repeated calls do nothing; the threat slot is cleared at once.
    /// </summary>
    public void Explode(Vector3 dir, bool wasPlayer, Vector3 origin)
    {
        if (dead)
            return;

        dead = true;

        NPCManager.ThiefThreat[threatSlot - 1] = 0;
        if (wasPlayer)
        {
            if (Player.Instance.CurrentMoveState == Player.MovementState.Ramming)
            {
                Player.Instance.HandleCollision();
            }
            foreach (var col in cols)
            {
                col.enabled = false;
            }
            foreach (var hitbox in HitBoxes)
            {
                hitbox.Suck(Player.Instance.SuckThiefDur);
            }
            Player.Instance.EatThief(origin, this.gameObject);
        }

        AlertOthers();
        NPCManager.KillNPC(this);
        MinceSound.PlaySound(GibRoot.position);

        // Destroy takes effect at the end of the frame, so the Hurt call after it still runs; its
        // negative damage adds 15 Health and spawns no blood drops.
        if (!wasPlayer)
        {
            Destroy(this.gameObject);
            Hurt(-15, GibRoot.position + Vector3.up, dir);
        }
    }

    public void GameOverDestroy()
    {
        //game over but we dont kill enemies
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Leaves the live list before GameSystem is told, and the thief is destroyed.
    /// </summary>
    void Escape()
    {
        NPCManager.liveNPCs.Remove(this);

        GameSystem.Instance.ThiefEscaped();
        Destroy(this.gameObject);
    }

    void OnGUI()
    {
        if (!debugging)
            return;
        GUI.TextField(new Rect(50, 150, 200, 25), "State  " + _state);
        GUI.TextField(new Rect(50, 200, 200, 25), "Player In Sight  " + playerInSight);
        GUI.TextField(new Rect(50, 250, 200, 25), "Player Hiding  " + playerHidden);
        GUI.TextField(new Rect(50, 300, 200, 25), "Distance to target " + distToTarget);
        GUI.TextField(new Rect(50, 350, 200, 25), "Deaf/Blind/Stunned " + deafBlind);
    }

    /// <summary>
    /// Red marks SearchLocation and blue marks finalMovePos; the ray to the player is red only with
    /// clear line of sight.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        debugging = true;
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(SearchLocation, 0.25f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(finalMovePos, 0.4f);

        if (!playerObscured)
            Gizmos.color = Color.red;

        // Player.Instance exists only in play mode, so the ray is drawn only then.
        if (Application.isPlaying)
            Gizmos.DrawRay(eyePos.position, (Player.Instance.transform.position - eyePos.position));
    }

    bool debugging;

}
