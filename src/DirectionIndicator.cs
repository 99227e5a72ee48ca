using UnityEngine;

public class DirectionIndicator : MonoBehaviour
{
    Player _player;

    public GameObject Line;
    LineRenderer rend;

    Ray ray;
    RaycastHit hit;

    public LayerMask hitMask;

    public SpriteRenderer Arrow;

    [SerializeField]
    private MeshCollider _roomboCollider;

    private Vector3 _rayPoint;

    private void Awake()
    {
        _player = GetComponent<Player>();
        // The line is instantiated as a child of this object.
        rend = Instantiate(Line, transform).GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        rend.SetPosition(0, transform.position);

        if (_player.CurrentMoveState == Player.MovementState.PrepareRam)
        {
            rend.enabled = true;

            ray.origin = transform.position;
            ray.direction = transform.forward;

            // Casts a box the size of the collider's extents so the aim accounts for the robot's
            // width, not just its centre. With nothing in reach the marker goes to the cast's end.
            if (!Physics.BoxCast(transform.position, _roomboCollider.bounds.extents, transform.forward, out hit, transform.rotation, 100f, hitMask, QueryTriggerInteraction.Ignore))
                hit.point = transform.position + transform.forward * 100f;

            // Projected onto the forward axis so the marker stays on the centre line even when the
            // box hits off-centre.
            _rayPoint = GetRaypoint(hit.point);

            // Pulled back 0.5 so the line stops short of the arrow.
            rend.SetPosition(1, _rayPoint - transform.forward * 0.5f);

            // Points the arrow back toward the robot.
            Arrow.transform.parent.forward = -transform.forward;
            Arrow.transform.parent.position = _rayPoint;

            Arrow.enabled = true;
        }
        else
        {
            Arrow.enabled = false;
            rend.enabled = false;
        }
    }

    private Vector3 GetRaypoint(Vector3 hitPoint)
    {
        // Example: forward (0,0,1) from the origin and a hit at (0.3,0,4) gives distance 4 and
        // point (0,0,4).
        var distance = Vector3.Dot(transform.forward, hitPoint - transform.position);
        return transform.position + (transform.forward * distance);
    }
}
