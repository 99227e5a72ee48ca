// The game's input data (Rewired's input manager asset): each keyboard layout's key table, and the player's default maps.
using Rewired;
using Stubs;
using UnityEngine;

namespace Example
{
    public static class KeyMaps
    {
        /// <summary>Sets the keyboard maps of the "default" (menus) and "ingame" categories for each layout.</summary>
        public static void Register()
        {
            // The same physical keys on each layout: QWERTY's W A S D, E and H.
            Layout("Default", KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.E, KeyCode.H);
            Layout("AZERTY", KeyCode.Z, KeyCode.Q, KeyCode.S, KeyCode.D, KeyCode.E, KeyCode.H);
            Layout("DVORAK", KeyCode.Comma, KeyCode.A, KeyCode.O, KeyCode.E, KeyCode.Period, KeyCode.D);
            // A player starts with the menus' maps enabled; the game enables the in-game ones in play.
            RewiredInput.DefaultMaps.Add(("default", "Default", true));
            RewiredInput.DefaultMaps.Add(("ingame", "Default", false));
        }

        static void Layout(string layout, KeyCode forward, KeyCode left, KeyCode backward, KeyCode right, KeyCode hack, KeyCode honk)
        {
            var keys = new[]
            {
                ("MoveForwardButton", forward), ("RotateLeftButton", left), ("MoveBackwardButton", backward),
                ("RotateRightButton", right), ("Hack", hack), ("Honk", honk),
                ("Sprint", KeyCode.LeftShift), ("Charge", KeyCode.Space), ("Cancel", KeyCode.Escape),
            };
            foreach (var category in new[] { "default", "ingame" })
                RewiredInput.SetMapData(ControllerType.Keyboard, category, layout, keys);
        }
    }
}
