/*
 * After all updates each frame, keeps only the object's yaw, zeroing pitch and roll.
 */
using UnityEngine;

public class VisionCone : MonoBehaviour
{
    private void LateUpdate()
    {
        Vector3 rot = transform.eulerAngles;
        rot.x = 0;
        rot.z = 0;
        transform.rotation = Quaternion.Euler(rot);
    }
}
