using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents what the level is supposed to be. The player will be put into this level
/// </summary>
[CreateAssetMenu(fileName = "LevelConfig")]
public class LevelConfig : ScriptableObject
{
    /// <summary>
    /// Each Level picks its rooms by RoomKeys.RoomId values.
    /// </summary>
    public RoomKeys RoomKeys;
    public List<Level> Levels = new List<Level>();

    [System.Serializable]
    public class Level
    {
        public int Thieves;
        public bool ShowRooms;
        public List<RoomKeys.RoomId> Rooms = new List<RoomKeys.RoomId>();
        /// <summary>
        /// Not set up in the field, so it can be null until serialised.
        /// </summary>
        public List<bool> UseRooms;
    }
}
