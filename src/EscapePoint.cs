/*
 * Registers each escape point in NPCManager's shared list when it wakes.
 */
using UnityEngine;

public class EscapePoint : MonoBehaviour
{
    void Awake()
    {
        NPCManager.escapePoints.Add(this);
    }
}
