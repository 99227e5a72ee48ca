// Stand-in for UnityEngine.ForceMode, QueryTriggerInteraction and RigidbodyConstraints (Unity physics enums), with Unity's values.
using System;

namespace UnityEngine
{
    /// <summary>How Rigidbody.AddForce interprets its vector.</summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    /// <summary>Whether a query hits trigger colliders; UseGlobal means yes (queries hit triggers by default).</summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126,
    }
}
