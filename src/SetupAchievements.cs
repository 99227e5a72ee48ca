/*
 * Gives AchievementManager the serialized list only once. The static flag is set even when no list
 * is assigned, so later instances do nothing.
 */
using UnityEngine;

public class SetupAchievements : MonoBehaviour
{
	[SerializeField]
	private AchievementList _achievements;

	static bool _achievementListSet;


	void Start ()
	{
		if (_achievementListSet)
			return;

		if (_achievements)
			AchievementManager.Instance.SetList(_achievements);

		_achievementListSet = true;
	}
}
