/*
 * Empty component, and a GameObject can hold only one of it.
 */
using UnityEngine;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour
{

}
