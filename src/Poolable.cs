using UnityEngine;

/// <summary>
/// Used to find the prefab this was spawned from for repooling
/// </summary>
public class Poolable : MonoBehaviour
{
    /// <summary>
    /// Stored as Component so particle and Transform pools can share this one marker.
    /// </summary>
    public Component Prefab { get; set; }
}
