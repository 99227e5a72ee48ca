/*
 * Registers its Camera in GameSystem.RoomCameras on Awake and draws a sphere and two-unit forward
 * line gizmo.
 */
using UnityEngine;

public class RoomCam : MonoBehaviour
{
    private void Awake()
    {
        GameSystem.Instance.RoomCameras.Add(GetComponent<Camera>());
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawSphere(transform.position, 0.25f);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 2.0f);
    }
}
