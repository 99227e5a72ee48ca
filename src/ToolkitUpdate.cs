/*
 * Empty component that declares no members.
 */
using UnityEngine;

public class ToolkitUpdate : MonoBehaviour
{
}
