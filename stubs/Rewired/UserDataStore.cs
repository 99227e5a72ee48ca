// Stand-in for the Rewired input plug-in's user data store: counts the loads and saves of the player's saved maps.
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Where the player's remapped controls would be saved. Nothing is stored: each Load and Save is counted
    /// (Stubs.RewiredInput.UserDataLoads / UserDataSaves) so the game's calls can be seen.
    /// </summary>
    public class UserDataStore : MonoBehaviour
    {
        public virtual void Load() => Stubs.RewiredInput.UserDataLoads++;
        public virtual void Save() => Stubs.RewiredInput.UserDataSaves++;
    }
}
