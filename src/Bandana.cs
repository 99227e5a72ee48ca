/*
 * Shows the bandana while the player's energy is full or while it prepares or performs a ram, and
 * fades a _Powered shader value toward that state. Each switch to on restarts a particle effect at
 * its original local position and slides it along local z.
 */
using UnityEngine;

public class Bandana : MonoBehaviour
{
    public Material _bandana;
    public Player p;
    public int target;
    public float currentVal;
    private Vector3 particleStart;
    public ParticleSystem spawnFX;
    SkinnedMeshRenderer _renderer;

    private void Awake()
    {
        particleStart = spawnFX.transform.localPosition;
        // The material is copied so that changing _Powered affects only this renderer.
        _bandana = new Material(_bandana);
        GetComponent<Renderer>().material = _bandana;
        _renderer = GetComponent<SkinnedMeshRenderer>();
        _renderer.enabled = false;
    }

    void Update()
    {
        int pTarget = (p._energyPercentage >= 1 ? 1 : 0);

        if (p.CurrentMoveState == Player.MovementState.Ramming || p.CurrentMoveState == Player.MovementState.PrepareRam) pTarget = 1;

        // The old target is compared before it is overwritten, so StateChange runs once per
        // switch. Hiding is immediate, so the fade is seen only when turning on.
        if (target != pTarget) StateChange(pTarget);
        target = pTarget;
        // At 60 fps each frame covers about 4% of the remaining gap (1/60 × 2.5).
        currentVal = Mathf.Lerp(currentVal, target, Time.deltaTime * 2.5f);
        _bandana.SetFloat("_Powered", currentVal);
    }

    void StateChange(int newState)
    {
        if (newState == 0)
        {
            _renderer.enabled = false;
        }
        else
        {
            spawnFX.transform.localPosition = particleStart;
            spawnFX.Play();
            LeanTween.moveLocalZ(spawnFX.gameObject, -1.2f, 0.55f);
            _renderer.enabled = true;
        }
    }

}
