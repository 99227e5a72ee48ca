/*
 * Freezes thieves that enter its trigger and unfreezes them on exit. It keeps a list of those
 * inside so the owning trap can unfreeze them all with Clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class Frost : MonoBehaviour
{
    List<Thief> thieves = new List<Thief>();

    void OnTriggerEnter(Collider other)
    {
        // Handles only colliders attached to a rigidbody that carries a Thief component and
        // ignores the rest.
        if (other.attachedRigidbody != null)
        {
            Thief thief = other.attachedRigidbody.GetComponent<Thief>();

            if (thief != null)
            {
                if (!thieves.Contains(thief))
                    thieves.Add(thief);
                
                // Every entry sets the Ice achievement and adds to TrapsSuccessful, including
                // re-entry by a thief already in the list.
                AchievementManager.Instance.SetAchievement(Achievement.ID.Ice);
                thief.Freeze(true);

                GameSystem.Instance.TrapsSuccessful++;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            Thief thief = other.attachedRigidbody.GetComponent<Thief>();

            if (thief != null)
            {
                if (thieves.Contains(thief))
                    thieves.Remove(thief);

                thief.Freeze(false);
            }
        }
    }

    public void Clear()
    {
        // Releases thieves that never triggered an exit, such as when the trap ends while they are
        // inside.
        foreach (var thief in thieves)
            thief.Freeze(false);
        thieves.Clear();
    }
}
