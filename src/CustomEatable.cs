using UnityEngine;

public class CustomEatable : MonoBehaviour
{
    public Vector3 CurrentScale { get; set; }

    public Vector3 CustomRotation = Vector3.zero;
    [Range(0.5f, 1.0f)] public float CustomHoldDistance = 1.0f;
    public float IdleDelay = 3.0f;

    [SerializeField] private IdleActionType _idleAction;
    public enum IdleActionType { None, Spin };

    /// <summary>
    /// True for every idle action except None.
    /// </summary>
    public bool HasIdleAction { get { return _idleAction != IdleActionType.None; } }

    // Traps that have extra steps to activate (like soap spawning ground patches) should have their damage script turned on by the trap script,
    // not by eating. This ensures the thieves don't know about the trap until it's triggered.
    public bool ActivateHurtAfterEaten = false;
    public HurtOnCollision Hurt = null;


    void Awake()
    {
        // The starting scale is recorded so holders can use it before anything changes it.
        CurrentScale = gameObject.transform.localScale;
    }

    public void PerformIdleAction()
    {
        switch (_idleAction)
        {
            case IdleActionType.Spin:
                Spin();
                break;
            default:
                break;
        }
    }

    private void Spin()
    {
        bool direction = Random.value > 0.5f;
        // The rotation is saved so it can be restored exactly once the spin ends.
        var rot = gameObject.transform.localRotation;

        // A random axis gives a full 360 degree spin over 0.75 s.
        LeanTween.rotateAroundLocal(gameObject, direction ? Vector3.forward : Vector3.left, 360, 0.75f).setEaseInOutQuad().setOnComplete(() =>
            {
                gameObject.transform.localRotation = rot;
            });
    }

    public void ActivateHurt()
    {
        Hurt.enabled = true;
    }
}
