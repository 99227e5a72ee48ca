using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches a thief between ragdoll physics and its Animator. Going back to animation blends every
/// bone from the pose the ragdoll ended in to the animated pose over ragdollToMecanimBlendTime.
/// Thief itself toggles the limb rigidbodies, colliders and stand-up triggers.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
    public Thief master;

    /// <summary>
    /// Seconds of scaled time; Thief waits this long plus 0.25 s before its agent takes over.
    /// </summary>
    public float ragdollToMecanimBlendTime = 0.5f;

    private bool _ragdolled;
    private bool _blending;
    private float _blendStartTime;

    private Transform[] _bones = new Transform[0];
    private Vector3[] _storedPositions = new Vector3[0];
    private Quaternion[] _storedRotations = new Quaternion[0];

    public bool ragdolled
    {
        get { return _ragdolled; }
        set
        {
            // Setting the state it is already in changes nothing, so Thief.Awake setting false
            // leaves the Animator on and starts no blend.
            if (value == _ragdolled)
            {
                return;
            }

            _ragdolled = value;

            if (value)
            {
                // Physics owns the bones until the thief gets up again.
                _blending = false;
                master.Anims.enabled = false;
            }
            else
            {
                // The ragdoll's last pose is kept before the Animator starts writing the bones.
                StorePose();
                master.Anims.enabled = true;
                _blendStartTime = Time.time;
                _blending = true;
            }
        }
    }

    void LateUpdate()
    {
        if (!_blending)
        {
            return;
        }

        // Runs after the Animator has posed the bones for this frame. At 0 the stored ragdoll pose
        // is shown, at 1 the animated pose; a blend time of 0 ends the blend at once.
        float blend = 1f;
        if (ragdollToMecanimBlendTime > 0)
        {
            blend = Mathf.Clamp01((Time.time - _blendStartTime) / ragdollToMecanimBlendTime);
        }

        for (int i = 0; i < _bones.Length; i++)
        {
            // A bone can be destroyed while blending, e.g. a limb torn off by a trap.
            if (_bones[i] == null)
            {
                continue;
            }

            _bones[i].localPosition = Vector3.Lerp(_storedPositions[i], _bones[i].localPosition, blend);
            _bones[i].localRotation = Quaternion.Slerp(_storedRotations[i], _bones[i].localRotation, blend);
        }

        if (blend >= 1f)
        {
            _blending = false;
        }
    }

    /// <summary>
    /// The bones are gathered again each time, because Thief re-parents GibRoot while the ragdoll
    /// is down. Local values are kept, since Thief moves the root to the body before standing up.
    /// </summary>
    private void StorePose()
    {
        Transform animatorRoot = master.Anims.transform;
        List<Transform> bones = new List<Transform>();
        foreach (Transform bone in animatorRoot.GetComponentsInChildren<Transform>())
        {
            if (bone != animatorRoot)
            {
                bones.Add(bone);
            }
        }

        _bones = bones.ToArray();
        _storedPositions = new Vector3[_bones.Length];
        _storedRotations = new Quaternion[_bones.Length];
        for (int i = 0; i < _bones.Length; i++)
        {
            _storedPositions[i] = _bones[i].localPosition;
            _storedRotations[i] = _bones[i].localRotation;
        }
    }
}
