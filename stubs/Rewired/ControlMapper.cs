// Stand-in for the Rewired input plug-in's control remapping screen: its open/closed state; the host rebinds keys while it is open.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    /// <summary>The remapping screen. Nothing is shown; while it is open the host binds keys (Stubs.RewiredInput.BindKey)
    /// and closes it with Close, as the player would.</summary>
    public class ControlMapper : MonoBehaviour
    {
        bool open;

        public bool isOpen => open;

        public void Open() => open = true;

        /// <summary>Closes the screen; with save, the player's maps go to the user data store.</summary>
        public void Close(bool save)
        {
            if (!open) return;
            open = false;
            if (save) ReInput.userDataStore.Save();
        }

        /// <summary>Resets the screen's own state (not the maps); counted in Stubs.RewiredInput.MapperResets.</summary>
        public void Reset() => Stubs.RewiredInput.MapperResets++;
    }
}
