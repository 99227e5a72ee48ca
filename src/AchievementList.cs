/*
 * Asset of achievement definitions, searched by ID in AchievementManager, plus PS4 trophy-pack
 * fields.
 */
using UnityEngine;

[CreateAssetMenuAttribute]
public class AchievementList : ScriptableObject
{
	public Achievement[] Achievements;
	public string Ps4Title;
	public string Ps4Details;
	public Texture2D Ps4TrophyPackIcon;
	public string Ps4FileSaveLocation;
}
