/*
 * Holds a scene-wide list of Hackable components, gathered once in Awake and read each frame by
 * the radius checker through the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class HackableManager : MonoBehaviour
{
    public static HackableManager Instance;

    [HideInInspector]
    public List<Hackable> Hackables;

    public Material InactiveMaterial;
    public Material ActiveMaterial;

    void Awake()
    {
        Instance = this;
        var allHackables = FindObjectsOfType<Hackable>();
        Hackables = new List<Hackable>();

        foreach (var hackable in allHackables)
            Hackables.Add(hackable);
    }

    public void DeactivateAll()
    {
        // Destroyed Hackables compare equal to null in Unity; pruning them avoids calling Activate
        // on them.
        Hackables.RemoveAll(hack => hack == null);

        foreach (var hackable in Hackables)
        {
            hackable.Activate(false);
        }
    }

    public void RemoveHackable(Hackable hackable)
    {
        Hackables.Remove(hackable);
    }
}
