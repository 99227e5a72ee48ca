// Host side of the Rewired input stand-in (not part of the plug-in): sets actions and joysticks, shows what the game did with maps.
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Demos;
using UnityEngine;

namespace Stubs
{
    /// <summary>A controller map the game loaded for player 0.</summary>
    public sealed class RewiredMap
    {
        internal RewiredMap(ControllerType type, int controllerId, string category, string layout, bool enabled)
        {
            Type = type; ControllerId = controllerId; Category = category; Layout = layout; Enabled = enabled;
        }

        public ControllerType Type { get; }
        public int ControllerId { get; }
        public string Category { get; }
        public string Layout { get; }
        public bool Enabled { get; internal set; }

        public override string ToString() => $"{Type} {ControllerId} {Category}/{Layout}{(Enabled ? "" : " (disabled)")}";
    }

    /// <summary>
    /// Player 0's input as the game reads it through Rewired. A button pressed with SetButton or TapButton reads as
    /// "down" during the next frame only, and "up" during the frame after its release (flags roll over at the end of
    /// each frame). An axis set to a non-zero value also reads as a held button, and a held button reads as axis 1.
    /// Engine.Reset puts everything here back to its defaults.
    /// </summary>
    public static class RewiredInput
    {
        sealed class ActionState
        {
            public bool Held, WasActive, ReleaseAtEndOfFrame;
            public float Axis;
            public bool Active => Held || Axis != 0f;
        }

        static readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();
        static readonly Dictionary<string, ActionElementMap> keys = new Dictionary<string, ActionElementMap>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> mapLog = new List<string>();
        static readonly List<Controller> connectOrder = new List<Controller>();
        static Vector2? pointerPosition;

        // ---- actions ----

        /// <summary>Holds (true) or releases (false) the action's button.</summary>
        public static void SetButton(string action, bool held)
        {
            var state = State(action);
            state.Held = held;
            state.ReleaseAtEndOfFrame = false;
        }

        /// <summary>Presses the button for exactly the next frame: down during it, up during the one after.</summary>
        public static void TapButton(string action)
        {
            var state = State(action);
            state.Held = true;
            state.ReleaseAtEndOfFrame = true;
        }

        /// <summary>Sets the action's axis value (-1..1), kept until changed.</summary>
        public static void SetAxis(string action, float value) => State(action).Axis = value;

        // ---- controllers ----

        /// <summary>Connects a joystick (e.g. "Sony DualShock 4"): it gets the lowest free joystick id and the default
        /// maps, and ReInput.ControllerConnectedEvent is raised at once.</summary>
        public static void ConnectJoystick(string name)
        {
            connectOrder.Add(ReInput.Connect(name));
        }

        /// <summary>Disconnects the joystick connected last (its maps go) and raises ReInput.ControllerDisconnectedEvent.</summary>
        public static void DisconnectJoystick()
        {
            if (connectOrder.Count == 0) return;
            var joystick = connectOrder[connectOrder.Count - 1];
            connectOrder.RemoveAt(connectOrder.Count - 1);
            ReInput.Disconnect(joystick);
        }

        // ---- pointer ----

        /// <summary>Screen position of the game's UI pointer, in pixels from the bottom left (default: the screen's centre).</summary>
        public static Vector2 PointerPosition
        {
            get => pointerPosition ?? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            set => pointerPosition = value;
        }

        public static bool PointerVisible => UIPointer.Instance != null && UIPointer.Instance.Visible;
        public static bool PointerHighlighted => UIPointer.Instance != null && UIPointer.Instance.Highlighted;
        public static bool HardwarePointerHidden => UIPointer.Instance != null && UIPointer.Instance.HardwarePointerHidden;

        // ---- maps, keys, data store, mapper ----

        /// <summary>Player 0's loaded maps, in load order.</summary>
        public static IReadOnlyList<RewiredMap> Maps => new List<RewiredMap>(ReInput.players.GetPlayer(0).controllers.maps.Loaded);

        /// <summary>Every map call the game made, in order, e.g. "LoadMap(Keyboard, 0, ingame, AZERTY)".</summary>
        public static IReadOnlyList<string> MapCalls => mapLog.AsReadOnly();

        /// <summary>Maps a player starts with on each controller, and that LoadDefaultMaps restores.</summary>
        public static readonly List<(string category, string layout, bool enabled)> DefaultMaps = new List<(string, string, bool)>();

        public static int UserDataLoads { get; internal set; }
        public static int UserDataSaves { get; internal set; }
        public static int MapperResets { get; internal set; }

        /// <summary>True while a ControlMapper is open.</summary>
        public static bool MapperOpen
        {
            get
            {
                foreach (var mapper in Engine.Live<Rewired.UI.ControlMapper.ControlMapper>())
                    if (mapper.isOpen) return true;
                return false;
            }
        }

        /// <summary>Binds an action to a key or mouse button in a keyboard layout ("Default" is used by layouts
        /// with no entry of their own); GetFirstElementMapWithAction reports <paramref name="name"/>.</summary>
        public static void MapKey(string action, KeyCode key, string name, string layout = "Default")
        {
            keys[layout + "/" + action] = new ActionElementMap(name, key);
        }

        // ---- used by the stand-in ----

        internal static bool IsActive(string action) => actions.TryGetValue(action ?? "", out var s) && s.Active;
        internal static bool WasActive(string action) => actions.TryGetValue(action ?? "", out var s) && s.WasActive;

        internal static float Value(string action)
        {
            if (!actions.TryGetValue(action ?? "", out var s)) return 0f;
            return s.Axis != 0f ? s.Axis : s.Held ? 1f : 0f;
        }

        internal static ActionElementMap KeyFor(string layout, string action)
        {
            return keys.TryGetValue(layout + "/" + action, out var key) || keys.TryGetValue("Default/" + action, out key) ? key : null;
        }

        internal static ControllerType DeviceOf(KeyCode key) =>
            key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? ControllerType.Mouse : ControllerType.Keyboard;

        internal static void Log(string call) => mapLog.Add(call);

        static ActionState State(string action)
        {
            if (!actions.TryGetValue(action, out var state)) actions[action] = state = new ActionState();
            return state;
        }

        /// <summary>Touching this class hooks it to the frame loop (see the static constructor).</summary>
        internal static void EnsureHooked() { }

        static RewiredInput()
        {
            SetDefaults();
            Engine.EndFrame += () =>
            {
                foreach (var state in actions.Values)
                {
                    state.WasActive = state.Active;
                    if (state.ReleaseAtEndOfFrame) { state.Held = false; state.ReleaseAtEndOfFrame = false; }
                }
            };
            Engine.OnReset(() =>
            {
                actions.Clear();
                mapLog.Clear();
                connectOrder.Clear();
                pointerPosition = null;
                UserDataLoads = UserDataSaves = MapperResets = 0;
                UIPointer.ClearInstance();
                ReInput.Reset();
                SetDefaults();
            });
        }

        static void SetDefaults()
        {
            DefaultMaps.Clear();
            DefaultMaps.Add(("default", "Default", true));
            keys.Clear();
            MapKey("MoveForwardButton", KeyCode.W, "W");
            MapKey("MoveBackwardButton", KeyCode.S, "S");
            MapKey("RotateLeftButton", KeyCode.A, "A");
            MapKey("RotateRightButton", KeyCode.D, "D");
            MapKey("Sprint", KeyCode.LeftShift, "Left Shift");
            MapKey("Charge", KeyCode.Space, "Space");
            MapKey("Suck", KeyCode.Mouse0, "Left Mouse Button");
            MapKey("Shoot", KeyCode.Mouse1, "Right Mouse Button");
            MapKey("ConfirmHack", KeyCode.Mouse0, "Left Mouse Button");
            MapKey("Hack", KeyCode.E, "E");
            MapKey("Honk", KeyCode.H, "H");
            MapKey("Cancel", KeyCode.Escape, "Escape");
            MapKey("MoveForwardButton", KeyCode.Z, "Z", "AZERTY");
            MapKey("RotateLeftButton", KeyCode.Q, "Q", "AZERTY");
            MapKey("MoveForwardButton", KeyCode.Comma, ",", "DVORAK");
            MapKey("MoveBackwardButton", KeyCode.O, "O", "DVORAK");
            MapKey("RotateRightButton", KeyCode.E, "E", "DVORAK");
        }
    }
}
