/*
 * Empty component hosting AchievementManager's batching coroutine on a persistent object.
 */
using UnityEngine;

public class AchievementUpdater : MonoBehaviour 
{
}
