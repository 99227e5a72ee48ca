/*
 * Drives the top-down game camera. It detaches from its parent, follows it at a fixed angle, adds
 * screen shake, and eases hiding, cleaning-phase and low-pass audio effects each frame. While the
 * player is hacking it also selects a Hackable, either by raycasting at the UI pointer or along
 * the hack wheel direction, or by screen angle among hackables in range, and it hacks the
 * selection on ConfirmHack. The selected Hackable is shared state: each path that changes it first
 * calls UnselectHackable, and LateUpdate keeps it highlighted. DeathZoom swaps the follow target
 * for a fixed proxy and runs a slow-motion zoom that kills the player and leads to game over.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using System.Collections;
using System.Collections.Generic;
using Rewired.Demos;

public class FollowCamera : MonoBehaviour
{
    public static FollowCamera Instance;

    /// <summary>
    /// Set by DeathZoomCo. Once true, Update drops hiding effects and stops hack handling.
    /// </summary>
    public static bool playerDead;

    Transform FollowTarget;
    Camera myCam;
    [Range(-5, 5)]
    public float zoom;
    public static bool HacksReady { get; set; }

    public LayerMask RenderMask;

    [Header("Hacking")]
    public HackableRadiusChecker HackableChecker;
    public ParticleSystem HackFeedbackParticle;
    public LayerMask HackMask;
    private Hackable _selectedHackable;
    private RaycastHit _newHit;
    private RaycastHit _oldHit;
    public GameObject AudioList;

    [Range(0, 75)]
    public float Angle = 45f;

    public bool FortyFiveDegrees;
    public Vector3 offset;
    public Vector3 AngledConfig;
    public bool temporaryLock;

    [Header("Hiding Effects")]
    public PostProcessProfile MasterProfile;
    public PostProcessVolume CleaningVol; public PostProcessVolume MasterVol;
    Vignette m_Vignette;
    public UnityEngine.Audio.AudioMixerGroup _MasterGroup; float LowPass;

    [Header("Screenshake")]
    public float shakeDur;
    public float ShakeMagnitude = 2f;
    float currentMag;

    private Vector3 lastKnownPos;

    void Awake()
    {
        Instance = this;
        currentMag = ShakeMagnitude;

        // The parent at load time becomes the follow target, and unparenting stops the camera from
        // inheriting its rotation. The feedback particle is detached the same way, so it stays
        // wherever it is placed.
        FollowTarget = transform.parent;

        transform.parent = null;

        myCam = GetComponent<Camera>();

        myCam.cullingMask = RenderMask;

        HackFeedbackParticle.transform.SetParent(null);

        // A separate listener object is moved to the follow target every frame, so audio is heard
        // from the player's position rather than the camera's.
        AudioList = new GameObject("Audio Listener");

        AudioList.AddComponent<AudioListener>();

        MasterProfile.TryGetSettings(out m_Vignette);
    }
    bool zooming;
    void Update()
    {
        // While the UI blocks input the whole update is skipped, so camera position, shake and
        // effects all freeze.
        if (InGameUI.Instance != null && InGameUI.Instance.BlockInput)
            return;


        // Shake time counts down in unscaled time, so it fades at the same real speed during the
        // death zoom's slow motion.
        if (shakeDur > 0)
            shakeDur -= Time.unscaledDeltaTime;
        else
            shakeDur = 0;

        // The offset is a random point in a sphere, scaled by the magnitude and the time left, so
        // it fades linearly and stays horizontal. With 0.25 s left at magnitude 2 it is at most
        // 0.5 units.
        Vector3 shake = (Random.insideUnitSphere * currentMag) * shakeDur;
        shake.y = 0;
        bool isHiding = !playerDead && Player.Instance.isHiding;
        bool isCleaning = GameSystem.Instance.IsFinalCleaningPhase;

        // The master volume eases toward 0 during the cleaning phase, and the cleaning volume
        // takes the remaining weight so the two always sum to 1.
        MasterVol.weight = Mathf.Lerp(MasterVol.weight, isCleaning ? 0 : 1, Time.deltaTime * 1f);
        CleaningVol.weight = 1 - MasterVol.weight;

        // Death or the cleaning phase overrides hiding for the vignette, the zoom and the low-pass
        // effect below.
        if ((playerDead || isCleaning))
        {
            isHiding = false;
        }

        m_Vignette.intensity.value = Mathf.Lerp(m_Vignette.intensity.value, isHiding ? 0.4f : 0f, Time.deltaTime * 3f);

        // Hiding pulls the camera in from -5 to -4. While zooming, DeathZoomCo alone drives zoom.
        float targetZoom = isHiding ? -4f : -5f;
        if (!zooming)
            zoom = Mathf.Clamp(Mathf.Lerp(zoom, targetZoom, Time.deltaTime * 3f), -5, 5);

        // Reads the mixer's Hiding parameter and eases it toward 500 while hiding or 22000
        // otherwise. At a rate of 50, one frame at 60 fps covers about 83 percent of the gap.
        _MasterGroup.audioMixer.GetFloat("Hiding", out LowPass);
        _MasterGroup.audioMixer.SetFloat("Hiding", Mathf.Lerp(LowPass, isHiding ? 500f : 22000f, Time.deltaTime * 50f));
        // With temporaryLock set, the camera holds the last follow position recorded while it was
        // unlocked.
        var target = temporaryLock ? lastKnownPos : FollowTarget.position;
        // write the camera position
        transform.rotation = Quaternion.Euler(new Vector3(Angle, -45, 0));

        // The offset takes x and z from AngledConfig but y from offset, then moves along the view
        // direction by zoom, so a negative zoom pulls the camera back.
        Vector3 targetPos = (new Vector3(AngledConfig.x, offset.y, AngledConfig.z) + target) + (zoom * transform.forward);

         transform.position = targetPos;
        transform.position += shake;

        AudioList.transform.position = target;

        // After death, hack handling and the recording of lastKnownPos both stop.
        if (playerDead)
            return;

        if (Player.Instance.IsHacking && HacksReady)
        {
            if (!InGameUI.Instance.UseHackWheelCursor)
            {
                CheckHack();
            }
            if (Player.Instance.PlayerInput.GetButtonDown("ConfirmHack"))
            {
                ClickHacks();
            }
        }
        if (!temporaryLock)
            lastKnownPos = FollowTarget.position;
    }


    /// <summary>
    /// Walks outward from the player's screen position along the wheel direction in 15-pixel steps.
    /// It raycasts at each of 60 points, the first 60 pixels out and the last 945, and stops at the
    /// first that selects a usable hackable.
    /// </summary>
    public void UpdateHackWheelByRaycast()
    {
        UIPointer.Instance.SetVisible(false);

        Vector3 dir = InGameUI.Instance.HackWheelAngle * Vector3.up;

        Vector3 playerPos = myCam.WorldToScreenPoint(Player.Instance.transform.position);
        Vector3 step = dir.normalized * 15f;

        Vector3 curPos = playerPos + step * 3;

        // check 
        for (int i = 0; i < 60; i++)
        {
            curPos += step;
            if (CheckHackAtPos(new Vector3(curPos.x, curPos.y, 0)))
            { // successful ray
                return;
            }
        }
    }

    public void UpdateHackWheel()
    {

        UIPointer.Instance.SetVisible(false);

        List<Hackable> hackReach = HackableChecker.HackablesInRange();
        // With nothing in range the selection is cleared and nothing is picked.
        if (hackReach.Count == 0)
        {
            UnselectHackable();
            return;
        }

        List<Vector3> hackReachScreenPos = new List<Vector3>();
        for (int i = 0; i < hackReach.Count; i++)
        {
            Hackable h = hackReach[i];
            hackReachScreenPos.Add(myCam.WorldToScreenPoint(h.GetHackPos()));
        }

        // No pick yet; the first hackable is taken when none lies in the wheel's direction.
        int index = -1;
        // The current pick's distance from the player on screen.
        float pickScreenDist = float.MaxValue;
        // estimate the distance from the hack wheel 
        for (int i = 0; i < hackReachScreenPos.Count; i++)
        {
            // A candidate must lie within about 14 degrees of the wheel direction (dot above 0.97)
            // and be nearer to the player on screen than the best candidate so far.
            Vector3 p = hackReachScreenPos[i];
            Vector3 v = p - myCam.WorldToScreenPoint(Player.Instance.transform.position);

            Vector3 wheelDir = InGameUI.Instance.HackWheelAngle * Vector3.up;
            float screenDist = v.magnitude;

            // is this the closest yet?
            if (Vector3.Dot(v.normalized, wheelDir) > 0.97f && screenDist < pickScreenDist)
            {
                index = i;
                pickScreenDist = screenDist;
            }
        }

        UnselectHackable();
        // Max turns an index of -1 into 0. The earlier selection is cleared first, so only one
        // highlight stays on.
        _selectedHackable = hackReach[Mathf.Max(index, 0)];


        // The highlight is shown only when the pick is active, has uses left and is not in use; an
        // unusable pick stays selected without a highlight.
        if (_selectedHackable != null && _selectedHackable.Active && _selectedHackable.HasUsesLeft && !_selectedHackable.InUse)
        {
            _selectedHackable.Highlight(true);

        }
    }

    /// <summary>
    /// Re-applies the highlight every frame after all Updates, for as long as the selection is
    /// usable.
    /// </summary>
    private void LateUpdate()
    {
        if (_selectedHackable != null && _selectedHackable.Active && _selectedHackable.HasUsesLeft && !_selectedHackable.InUse)
        {
            _selectedHackable.Highlight(true);
        }
    }

    /// <summary>
    /// Durations add up and are clamped to 4 seconds. A magnitude of 0 or less uses ShakeMagnitude,
    /// and the latest call sets the magnitude for all of the remaining shake.
    /// </summary>
    public void Shake(float dur = 0.25f, float mag = 0)
    {
        if (mag > 0)
        {
            currentMag = mag;
        }
        else
        {
            currentMag = ShakeMagnitude;
        }
        shakeDur += dur; shakeDur = Mathf.Clamp(shakeDur, 0, 4);
    }

    private void CheckHack()
    {
        CheckHackAtPos(UIPointer.Instance.GetScreenPosition());
    }

    /// <summary>
    /// The previous hit is kept so that pointing at the same transform again returns false and
    /// leaves the selection alone. The ray reaches 1000 units and also hits triggers on HackMask.
    /// </summary>
    private bool CheckHackAtPos(Vector3 screenPos)
    {
        _oldHit = _newHit;

        if (Physics.Raycast(myCam.ScreenPointToRay(screenPos), out _newHit, 1000f, HackMask, QueryTriggerInteraction.Collide))
        {
            if (_newHit.transform == _oldHit.transform)
            {
                return false;
            }
            UnselectHackable();
            // The hit counts only if the checker finds it among the hackables in range; otherwise
            // the selection becomes null.
            _selectedHackable = HackableChecker.TransformInRange(_newHit.transform);

            UIPointer.Instance.SetActive(true);



            if (_selectedHackable != null && _selectedHackable.Active && _selectedHackable.HasUsesLeft && !_selectedHackable.InUse)
            {

                _selectedHackable.Highlight(true);

                // Returns true only for a usable hackable, which is what ends the wheel's ray
                // walk.
                return true;
            }
        }
        else
        {
            UnselectHackable();
        }

        return false;
    }

    private void ClickHacks()
    {
        // Hacks only a usable selection and plays the detached feedback particle at its position.
        if (_selectedHackable != null && _selectedHackable.Active && _selectedHackable.HasUsesLeft && !_selectedHackable.InUse)
        {
            _selectedHackable.Hack();
            HackFeedbackParticle.transform.position = _selectedHackable.transform.position;
            HackFeedbackParticle.Play();
        }
    }

    private void UnselectHackable()
    {
        // The pointer is deactivated only when something was selected.
        if (_selectedHackable != null)
        {
            _selectedHackable.Highlight(false);
            _selectedHackable = null;
            UIPointer.Instance.SetActive(false);
        }
    }

    // DEATH EFFECT

    public void DeathZoom()
    {
        // Runs once, because the zooming flag blocks repeat calls and also stops the hiding zoom
        // in Update. The follow target becomes a new empty object at the player's last position,
        // so the camera stops following the player.
        if (zooming)
            return;
        Vector3 virtualPos = FollowTarget.position;
        FollowTarget = new GameObject("PlayerProxy").transform;
        FollowTarget.position = virtualPos;
        zooming = true;
        StartCoroutine(DeathZoomCo());
    }

    IEnumerator DeathZoomCo()
    {
        // At timeScale 0.3, t counts scaled time, so the 0.5-second zoom takes about 1.7 real
        // seconds. Zoom moves from -5 to 3.5, reaching -0.75 at t = 0.25.
        float t = 0;
        Time.timeScale = 0.3f;
        while (t < 0.5f)
        {
            t += Time.deltaTime;

            // Once t passes 0.35, the player is marked dead a single time, game over is set and
            // Die is called.
            if (t > 0.35f && !playerDead)
            {
                playerDead = true;
                GameSystem.Instance.GameOver = true;
                Player.Instance.Die();
            }
            zoom = Mathf.Lerp(-5, 3.5f, t * 2f);
            yield return null;
        }
        // Normal speed returns, then 1.5 seconds after the shake and death music the game over
        // screen is shown and the thieves are cleared.
        Time.timeScale = 1f;
        NPCManager.ClearSuspsicionAll();
        Shake(0.25f, 1f);
        MusicManager.Instance.PlayerDie();
        yield return new WaitForSeconds(1.5f);
        GameUI.Instance.GameOver(false);
        NPCManager.ClearThiefs();
    }
}
