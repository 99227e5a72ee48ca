/*
 * Picks an eye state index each frame from the player's condition. It sends that index and the
 * matching colour to a per-instance copy of the eye material and to eyeLight. Later checks
 * override earlier ones, so final cleaning outranks dizziness, damage, input lock, blinking,
 * ramming and the rest. A self-restarting coroutine blinks briefly at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoombaEyes : MonoBehaviour
{

    public Player p;
    public int _Index;
    public Material mat;
    
    public Color[] colorParings = new Color[8];
    public float currentVal;
    public float blinkTimer;
    public bool blink;

    public Light eyeLight;

    private float lastYRot;
    private float newRot;
    public float changeInRot;

    public float dizzyTimer;


    void Awake()
    {
        // Cloning keeps the SetFloat and SetColor calls from changing the shared material used by
        // other renderers.
        mat = new Material(mat);
        GetComponent<Renderer>().material = mat;
        StartCoroutine(BlinkCo());
    }
    // Update is called once per frame
    void Update()
    {
        if (p == null) return;

        newRot = p.transform.eulerAngles.y;
        changeInRot = Mathf.Abs(newRot - lastYRot);
        // Rotation above 0.35 degrees per frame must continue for over 4 seconds before the dizzy
        // state shows, and any slower frame resets the timer.
        if (changeInRot > 0.35f)
        {
            dizzyTimer += Time.deltaTime;
        }
        else
        {
            dizzyTimer = 0f;
        }
        _Index = 0;

        if (p.isHiding) _Index = 6;
        if (p._energyPercentage >= 0.5f)
        {
            _Index = 1;
            if (p._energyPercentage >= 1f) _Index = 7;
        }
        if (p.IsHoldingItemOut) _Index = 5;
        if (p.CurrentMoveState == Player.MovementState.Ramming || p.CurrentMoveState == Player.MovementState.PrepareRam) _Index = 7;
        // The music only sees the energy and ramming result, since the blink, lock, damage, dizzy
        // and cleaning overrides come after this call.
        MusicManager.Instance.RoomboState(_Index == 7);

        if (blink)
        {
            _Index = 8;
        }
        
        if (p.InputLocked)
        {
            _Index = 5;
        }

        if (p.damagedLocked)
        {
            _Index = 4;
        }

        if (dizzyTimer > 4f)
        {
            _Index = 2;
            mat.SetFloat("_SpinSpeed", 500f);
        }
        else
        {
            mat.SetFloat("_SpinSpeed", 0f);
        }

        if (GameSystem.Instance != null)
            if (GameSystem.Instance.IsFinalCleaningPhase)
            {
                _Index = 3;
            }

        currentVal = Mathf.Lerp(currentVal, _Index, Time.deltaTime * 6f);
        mat.SetFloat("_Index", _Index);

        // Blinking sets index 8, past the eight default colour slots, so colour lookup is skipped
        // while it holds.
        if (!blink)
        {
            mat.SetColor("_Color", colorParings[_Index]);
            eyeLight.color = colorParings[_Index];
        }
    }

    void LateUpdate()
    {
        lastYRot = newRot;
    }

    IEnumerator BlinkCo()
    {
        blink = true;
        yield return new WaitForSeconds(0.15f);
        blink = false;
        yield return new WaitForSeconds(Random.Range(0.5f, 4f));
        StartCoroutine(BlinkCo());
    }
}
