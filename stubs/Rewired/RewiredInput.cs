// Host side of the Rewired input stand-in (not part of the plug-in): sets actions, joysticks and the input data's maps, rebinds keys, shows what the game did with maps.
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Demos;
using UnityEngine;

namespace Stubs
{
    /// <summary>A controller map the game loaded for player 0, with its bindings.</summary>
    public sealed class RewiredMap
    {
        internal RewiredMap(ControllerType type, int controllerId, string category, string layout, bool enabled, List<ActionElementMap> elements)
        {
            Type = type; ControllerId = controllerId; Category = category; Layout = layout; Enabled = enabled; Elements = elements;
        }

        public ControllerType Type { get; }
        public int ControllerId { get; }
        public string Category { get; }
        public string Layout { get; }
        public bool Enabled { get; internal set; }
        internal List<ActionElementMap> Elements { get; }

        internal RewiredMap Copy() => new RewiredMap(Type, ControllerId, Category, Layout, Enabled, new List<ActionElementMap>(Elements));

        public override string ToString() => $"{Type} {ControllerId} {Category}/{Layout}{(Enabled ? "" : " (disabled)")}";
    }

    /// <summary>
    /// Player 0's input as the game reads it through Rewired: keys held drive actions through its enabled keyboard maps
    /// (see Rewired.Player), and actions set here by name (as a pad would) add to them. A button pressed with SetButton
    /// or TapButton reads as "down" during the next frame only, and "up" during the frame after its release (flags roll
    /// over at the end of each frame). An axis set to a non-zero value also reads as a held button, and a held button reads as axis 1.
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
        static readonly Dictionary<string, (string action, KeyCode key)[]> mapData = new Dictionary<string, (string, KeyCode)[]>(StringComparer.OrdinalIgnoreCase);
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

        // ---- input data, maps, data store, mapper ----

        /// <summary>
        /// The input data (Rewired's input manager asset, set by the scene data): the bindings of a controller map by
        /// controller type, category and layout. Maps copy them when they load; a map with no data binds nothing.
        /// </summary>
        public static void SetMapData(ControllerType type, string category, string layout, params (string action, KeyCode key)[] bindings)
        {
            mapData[$"{type}/{category}/{layout}"] = bindings;
        }

        /// <summary>Player 0's loaded maps, in load order.</summary>
        public static IReadOnlyList<RewiredMap> Maps => new List<RewiredMap>(ReInput.players.GetPlayer(0).controllers.maps.Loaded);

        /// <summary>Every map call the game made, in order, e.g. "LoadMap(Keyboard, 0, ingame, AZERTY)".</summary>
        public static IReadOnlyList<string> MapCalls => mapLog.AsReadOnly();

        /// <summary>Maps a player starts with on each controller, and that LoadDefaultMaps restores (set by the scene data).</summary>
        public static readonly List<(string category, string layout, bool enabled)> DefaultMaps = new List<(string, string, bool)>();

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

        /// <summary>
        /// As the player does on the open ControlMapper's screen: binds the action to another key in each of player 0's
        /// loaded keyboard maps that bind it. False when the mapper is shut or no map binds the action.
        /// </summary>
        public static bool BindKey(string action, KeyCode key)
        {
            if (!MapperOpen) return false;
            bool bound = false;
            foreach (var map in Maps)
            {
                int i = map.Type == ControllerType.Keyboard ? map.Elements.FindIndex(e => e.ActionName == action) : -1;
                if (i < 0) continue;
                map.Elements[i] = new ActionElementMap(action, key);
                bound = true;
            }
            return bound;
        }

        // ---- used by the stand-in ----

        internal static bool IsActive(string action) => actions.TryGetValue(action ?? "", out var s) && s.Active;
        internal static bool WasActive(string action) => actions.TryGetValue(action ?? "", out var s) && s.WasActive;

        internal static float Value(string action)
        {
            if (!actions.TryGetValue(action ?? "", out var s)) return 0f;
            return s.Axis != 0f ? s.Axis : s.Held ? 1f : 0f;
        }

        /// <summary>The actions keys drove at the end of the last frame.</summary>
        internal static List<string> KeyActionsLastFrame { get; private set; } = new List<string>();

        internal static List<ActionElementMap> Bindings(ControllerType type, string category, string layout)
        {
            var elements = new List<ActionElementMap>();
            if (mapData.TryGetValue($"{type}/{category}/{layout}", out var bindings))
                foreach (var (action, key) in bindings) elements.Add(new ActionElementMap(action, key));
            return elements;
        }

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
            Engine.EndFrame += () =>
            {
                KeyActionsLastFrame = ReInput.Player0 != null ? ReInput.Player0.controllers.maps.KeyActions() : new List<string>();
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
                MapperResets = 0;
                mapData.Clear();
                DefaultMaps.Clear();
                KeyActionsLastFrame.Clear();
                UIPointer.ClearInstance();
                ReInput.Reset();
            });
        }
    }
}
