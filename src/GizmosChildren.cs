using UnityEngine;

/// <summary>
/// Allows for the room's gizmos to show up when a child of that room is selected in the editor
/// Also useful in general if you want to hide a room's icon because you already have a sprite for it or something
/// </summary>
public class GizmosChildren : MonoBehaviour
{
    private void OnDrawGizmosSelected()
    {
        // Throws if this object has no parent.
        Room parentRoom = transform.parent.GetComponent<Room>();
        if (parentRoom != null)
            parentRoom.OnDrawGizmosSelected();
    }
}
