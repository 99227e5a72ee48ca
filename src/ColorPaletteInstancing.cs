/*
 * Every frame, in edit mode too, applies each group's hue shift to all MeshRenderers under its
 * rooms and copies the same value to their Hackable components.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorPaletteInstancing : MonoBehaviour
{
    [System.Serializable]
    public class RoomGroup
    {
        public float hueShift;
        public GameObject[] Rooms;
    }

    public RoomGroup[] groups;

    private void Awake()
    {
        UpdateColors();
    }

    [ExecuteInEditMode]
    void Update()
    {
        UpdateColors();
    }
    private void UpdateColors()
    {
        // A property block changes _HueShift without creating per-renderer material copies. One
        // block is reused, and each room sets the value before applying it.
        var pb = new MaterialPropertyBlock();

        foreach (var group in groups)
        {
            foreach (var room in group.Rooms)
            {
                if (room != null)
                {
                    pb.SetFloat("_HueShift", group.hueShift);

                    var renderers = room.GetComponentsInChildren<MeshRenderer>();
                    foreach (var rend in renderers)
                    {
                        rend.SetPropertyBlock(pb);
                    }

                    // Hackable components read the value from their own field.
                    var hacks = room.GetComponentsInChildren<Hackable>();
                    foreach(var h in hacks)
                    {
                        h.hueShift = group.hueShift;
                    }
                }
            }
        }
    }
}
