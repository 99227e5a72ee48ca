// Stand-in for UnityEngine.Animator (Unity animation): keeps parameters, triggers and layer weights, finds bones by name; while enabled it holds its bones in their rest pose (no clips play) and sends no animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private HashSet<string> _pendingTriggers = new HashSet<string>();
        private List<string> _triggersSet = new List<string>();
        private Dictionary<int, float> _layerWeights = new Dictionary<int, float>();

        // The rest pose: every transform below the animator, with its parent and local pose, as they were when it first ran.
        private Transform[] _bones;
        private Transform[] _boneParents;
        private Vector3[] _restPositions;
        private Quaternion[] _restRotations;

        static Animator()
        {
            // Unity evaluates animators after Update and before LateUpdate.
            Stubs.Engine.FrameTick += _ =>
            {
                foreach (Animator animator in Stubs.Engine.Live<Animator>())
                    if (animator.isActiveAndEnabled) animator.HoldRestPose();
            };
        }

        /// <summary>
        /// The pose the animator writes each frame: the local position and rotation each bone had when the animator
        /// first ran, for the bones still under the same parent (a bone torn off or re-parented is left alone).
        /// </summary>
        private void HoldRestPose()
        {
            if (_bones == null)
            {
                var bones = new List<Transform>(GetComponentsInChildren<Transform>());
                bones.Remove(transform);
                _bones = bones.ToArray();
                _boneParents = Array.ConvertAll(_bones, b => b.parent);
                _restPositions = Array.ConvertAll(_bones, b => b.localPosition);
                _restRotations = Array.ConvertAll(_bones, b => b.localRotation);
            }
            for (int i = 0; i < _bones.Length; i++)
            {
                Transform bone = _bones[i];
                if (bone == null || bone.parent != _boneParents[i]) continue;
                bone.localPosition = _restPositions[i];
                bone.localRotation = _restRotations[i];
            }
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            // Each animator (also a clone) starts with its own, fresh parameters, as after Instantiate in Unity.
            _bools = new Dictionary<string, bool>();
            _floats = new Dictionary<string, float>();
            _pendingTriggers = new HashSet<string>();
            _triggersSet = new List<string>();
            _layerWeights = new Dictionary<int, float>();
            _bones = null;
        }

        public void SetBool(string name, bool value) => _bools[name] = value;

        public void SetFloat(string name, float value) => _floats[name] = value;

        /// <summary>Raises a trigger; with no state machine to consume it, it stays set.</summary>
        public void SetTrigger(string name)
        {
            _pendingTriggers.Add(name);
            _triggersSet.Add(name);
        }

        /// <summary>Weight of a layer; the base layer (0) weighs 1, others 0 until set.</summary>
        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;

        /// <summary>
        /// The transform of a humanoid bone: the first child (at any depth) named like the bone,
        /// e.g. "Hips" or "rig:Hips"; null when there is none.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => FindBone(transform, humanBoneId.ToString());

        private static Transform FindBone(Transform parent, string bone)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                string name = child.name;
                if (name == bone || name.EndsWith(":" + bone, StringComparison.Ordinal)) return child;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindBone(parent.GetChild(i), bone);
                if (found != null) return found;
            }
            return null;
        }

        internal bool GetBoolValue(string name) => _bools.TryGetValue(name, out bool value) && value;
        internal float GetFloatValue(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;
        internal float GetLayerWeightValue(int layer) => _layerWeights.TryGetValue(layer, out float value) ? value : layer == 0 ? 1f : 0f;
        internal IReadOnlyList<string> TriggersSetList => _triggersSet;
        internal bool IsTriggerPending(string name) => _pendingTriggers.Contains(name);
        internal void ConsumeTrigger(string name) => _pendingTriggers.Remove(name);
    }
}
