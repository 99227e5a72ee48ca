/*
 * Receives animation events for a thief. FootStep leaves a mud print and plays a footstep sound at
 * the given foot, and Damage forwards to the parent Thief's AttemptToDealDamage. Update advances a
 * spacing timer that FootStep requires to exceed 0.1 seconds, and prints stop after 100 unless the
 * level is invisible.
 */
using UnityEngine;

/// <summary>
/// This script is called from animations to perform steps/damage.
/// </summary>
public class ThiefEvents : MonoBehaviour
{
    public GameObject mud;
    public Transform leftFoot;
    public Transform rightFoot;
    public ZObject footstepSound;
    public int mudSpawned = 0;

    private Animator Anims;
    private Thief master;

    public float spacing = 0.0f;

    void Awake()
    {
        Anims = GetComponent<Animator>();
        // Requires the Thief component on the direct parent transform.
        master = transform.parent.GetComponent<Thief>();
    }

    void Update()
    {
        if (mudSpawned >= 100 && GameUI.InvisibleLevel == false)
            return;

        // Once the mud cap is reached on a visible level, the timer stops advancing, just as
        // FootStep stops printing.
        spacing += Time.deltaTime;
    }

    void FootStep(int side)
    {
        // Prevents excessive mud decal spawning.
        if (mudSpawned >= 100 && GameUI.InvisibleLevel == false)
            return;
        if (spacing <= 0.1f)
            return;

        // A side above 0 selects the left foot; zero or negative selects the right.
        Transform mudPrint = Instantiate(mud, side > 0 ? leftFoot.position : rightFoot.position, Quaternion.identity).transform;
        // The print is pinned to world height 0.044 whatever the foot's height.
        mudPrint.position = new Vector3(mudPrint.position.x, 0.044f, mudPrint.position.z);
        mudPrint.rotation = transform.parent.rotation;
        mudPrint.parent = GameSystem.Instance.transform;
        // Size varies by up to 5 percent; for example, a base scale of 1 becomes 0.95 to 1.05.
        mudPrint.localScale = mudPrint.localScale * Random.Range(0.95f, 1.05f);
        footstepSound.Play(side > 0 ? leftFoot.position : rightFoot.position);
        spacing = 0.0f;
        mudSpawned++;
    }

    void Damage()
    {
        master.AttemptToDealDamage();
    }

    void OnAnimatorIK()
    {
        return;
    }
}
