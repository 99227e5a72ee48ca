// Stand-in for the Rewired input plug-in's user data store: saves player 0's maps and loads them back while the game runs.
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Where the player's remapped controls are saved: Save keeps a copy of player 0's loaded maps, Load puts them back
    /// (each replacing the loaded map of its controller, category and layout). Kept in memory, as the stand-in's prefs are.
    /// </summary>
    public class UserDataStore : MonoBehaviour
    {
        readonly List<RewiredMap> saved = new List<RewiredMap>();

        public virtual void Load()
        {
            RewiredInput.Log("userDataStore.Load()");
            ReInput.players.GetPlayer(0).controllers.maps.Restore(saved);
        }

        public virtual void Save()
        {
            RewiredInput.Log("userDataStore.Save()");
            saved.Clear();
            foreach (var map in ReInput.players.GetPlayer(0).controllers.maps.Loaded) saved.Add(map.Copy());
        }
    }
}
