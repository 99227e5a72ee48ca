// Host-side view of the stand-in Animator (not Unity API): read the parameters, layer weights and triggers the game set.
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    public static class AnimatorHost
    {
        public static bool GetBool(Animator animator, string name) => animator.GetBoolValue(name);

        public static float GetFloat(Animator animator, string name) => animator.GetFloatValue(name);

        public static float GetLayerWeight(Animator animator, int layerIndex) => animator.GetLayerWeightValue(layerIndex);

        /// <summary>Every trigger set on this animator, in order (repeats included).</summary>
        public static IReadOnlyList<string> TriggersSet(Animator animator) => animator.TriggersSetList;

        /// <summary>Set and not yet consumed (the host consumes it when it plays the state the trigger leads to).</summary>
        public static bool IsTriggerPending(Animator animator, string name) => animator.IsTriggerPending(name);

        public static void ConsumeTrigger(Animator animator, string name) => animator.ConsumeTrigger(name);
    }
}
