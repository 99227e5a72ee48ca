// The start program's shared asset objects (what the project's .asset files hold), made once per engine run.
using System.Collections.Generic;

namespace Example
{
    public static class GameAssets
    {
        public static readonly string[] RoomNames = { "Kitchen", "Lounge", "Bedroom", "Bathroom" };

        static LevelConfig _levels;

        /// <summary>Nine levels: thieves per level (no more than the rooms listed) and the rooms they may rob (level 1 uses every room).</summary>
        public static LevelConfig Levels
        {
            get
            {
                if (_levels != null) return _levels;
                var keys = SceneKit.Asset<RoomKeys>("RoomKeys");
                foreach (var room in RoomNames) keys.RoomIds.Add(new RoomKeys.RoomId { Key = room.ToLower(), Name = room });
                _levels = SceneKit.Asset<LevelConfig>("LevelConfig");
                _levels.RoomKeys = keys;
                int[] thieves = { 2, 3, 3, 3, 3, 3, 3, 3, 3 };
                for (int i = 0; i < thieves.Length; i++)
                {
                    var level = new LevelConfig.Level { Thieves = thieves[i], UseRooms = new List<bool>() };
                    if (i > 0) level.Rooms.AddRange(keys.RoomIds.GetRange(i % 2, 3));
                    _levels.Levels.Add(level);
                }
                return _levels;
            }
        }
    }
}
