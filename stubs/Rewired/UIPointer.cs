// Stand-in for the game's customised Rewired demo UI pointer: a virtual pointer with a screen position and show/highlight state.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Demos
{
    /// <summary>
    /// The on-screen pointer used for menus and hacking. Nothing is drawn; its position is
    /// Stubs.RewiredInput.PointerPosition and its state is readable through Stubs.RewiredInput.
    /// </summary>
    public sealed class UIPointer : UIBehaviour
    {
        public static UIPointer Instance { get; private set; }

        internal bool Visible = true;
        internal bool Highlighted;
        internal bool HardwarePointerHidden = true;

        void Awake()
        {
            Instance = this;
            Stubs.RewiredInput.EnsureHooked();
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        internal static void ClearInstance() => Instance = null;

        public void SetVisible(bool visible) => Visible = visible;

        /// <summary>Highlight shown while the pointer is over something it can act on.</summary>
        public void SetActive(bool active) => Highlighted = active;

        public void HideHardwarePointer(bool hide) => HardwarePointerHidden = hide;

        public Vector3 GetScreenPosition()
        {
            Vector2 p = Stubs.RewiredInput.PointerPosition;
            return new Vector3(p.x, p.y, 0f);
        }
    }
}
