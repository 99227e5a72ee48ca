/*
 * A MonoBehaviour whose per-frame Update method has an empty body.
 */
using UnityEngine;

public class InactiveButtonSelector : MonoBehaviour
{
    void Update()
    {
    }
}
