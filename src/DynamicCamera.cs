/*
 * Adjusts a child camera each frame from two raycasts. A low ceiling above the parent switches it
 * to a lowered pose and a closer field of view, and a wall behind pulls it forward to local z 0
 * with a wider view. Position, x rotation and field of view ease toward these targets at
 * SwitchSpeed per second, and the y and z rotation stay 0.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DynamicCamera : MonoBehaviour
{
    private float baseFOV = 65;
    private float CloseFOV = 55;
    private float farFOV = 75;
    public float SwitchSpeed = 10f;

    public Vector3 origin;
    public Vector3 originRot;
    public Vector3 loweredPos;
    public Vector3 loweredRot;

    public LayerMask hitMask;
    public float minHeight = 0.4f; // from parent y
    public float headRearCheckDist = 1.25f;

    public Camera cam;
    public Rigidbody body;

    public float moveDir;

    [Header("State")]
    public bool UnderStuff; public bool WallBehind;

    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        CheckHead(); CheckBehind();

        // determine goal position and rotation
        // if under stuff, lower

        Vector3 pos = UnderStuff ? loweredPos : origin;
        Vector3 rot = UnderStuff ? loweredRot : originRot;
        // The ceiling check wins over the wall check: FOV is 55 under stuff, otherwise 75 with a
        // wall behind, otherwise 65.
        float fov = UnderStuff ? CloseFOV : WallBehind ? farFOV : baseFOV;
        if(!UnderStuff && WallBehind)
            pos.z = 0;

        // At 60 fps and SwitchSpeed 10, each frame covers about 17 percent of the remaining gap.
        var step = Time.deltaTime * SwitchSpeed;

        transform.localPosition = Vector3.Lerp(transform.localPosition, pos, step);
        transform.localRotation = Quaternion.Euler(new Vector3(Mathf.LerpAngle(transform.localEulerAngles.x, rot.x, step), 0, 0));
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fov, step);



    }

    void CheckHead()
    {
        Ray r = new Ray(transform.parent.position, Vector3.up);

        UnderStuff = Physics.Raycast(r, minHeight, hitMask);
    }

    void CheckBehind() {
        Vector3 pos = transform.parent.position;
        // The backward ray starts at a fixed world height of 3, not at a height relative to the
        // parent.
        pos.y = 3;
        Ray r = new Ray(pos, -transform.parent.forward);

        WallBehind = Physics.Raycast(r, headRearCheckDist, hitMask);
    }
}
