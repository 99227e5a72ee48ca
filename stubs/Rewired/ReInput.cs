// Stand-in for the Rewired input plug-in's entry point: player 0, the connected controllers and their events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20,
    }

    /// <summary>An input device: the keyboard, the mouse, or a joystick connected by the host.</summary>
    public abstract class Controller
    {
        internal Controller(int id, ControllerType type, string name)
        {
            this.id = id;
            this.type = type;
            this.name = name;
        }

        public int id { get; }
        public ControllerType type { get; }
        public string name { get; }
    }

    sealed class Device : Controller
    {
        internal Device(int id, ControllerType type, string name) : base(id, type, name) { }
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    /// <summary>One input element bound to an action, e.g. the key "W" for "MoveForwardButton".</summary>
    public class ActionElementMap
    {
        internal ActionElementMap(string actionName, KeyCode keyCode)
        {
            ActionName = actionName;
            this.keyCode = keyCode;
        }

        internal string ActionName { get; }
        public KeyCode keyCode { get; }

        /// <summary>The key's name: its character for a printable key (",", "W"), else its words ("Left Shift").</summary>
        public string elementIdentifierName => keyCode > KeyCode.Space && keyCode < KeyCode.Delete
            ? ((char)keyCode).ToString().ToUpperInvariant()
            : System.Text.RegularExpressions.Regex.Replace(keyCode.ToString(), "(?<=[a-z])(?=[A-Z0-9])", " ");
    }

    public static class ReInput
    {
        /// <summary>The players; only player 0 exists.</summary>
        public sealed class PlayerHelper
        {
            internal Player Player0;

            public Player GetPlayer(int playerId)
            {
                if (playerId != 0) return null;
                return Player0 ??= new Player();
            }
        }

        static PlayerHelper playerHelper;
        internal static Player Player0 => playerHelper?.Player0;
        internal static readonly Controller Keyboard = new Device(0, ControllerType.Keyboard, "Keyboard");
        internal static readonly Controller Mouse = new Device(0, ControllerType.Mouse, "Mouse");
        internal static readonly List<Controller> Joysticks = new List<Controller>();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players
        {
            get
            {
                Stubs.RewiredInput.EnsureHooked();
                return playerHelper ??= new PlayerHelper();
            }
        }

        /// <summary>The scene's UserDataStore component; one is made (kept across scenes) if the scene has none.</summary>
        public static UserDataStore userDataStore
        {
            get
            {
                foreach (var store in Stubs.Engine.Live<UserDataStore>()) return store;
                var manager = new GameObject("Rewired Input Manager");
                UnityEngine.Object.DontDestroyOnLoad(manager);
                return manager.AddComponent<UserDataStore>();
            }
        }

        internal static Controller Connect(string name)
        {
            int id = 0;
            while (Joysticks.Exists(j => j.id == id)) id++;
            var joystick = new Device(id, ControllerType.Joystick, name);
            Joysticks.Add(joystick);
            players.GetPlayer(0).controllers.maps.LoadDefaultsFor(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(name, id, ControllerType.Joystick));
            return joystick;
        }

        internal static void Disconnect(Controller joystick)
        {
            Joysticks.Remove(joystick);
            players.GetPlayer(0).controllers.maps.RemoveMapsOf(joystick);
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
        }

        /// <summary>Back to the start: no joysticks, no subscribers, a fresh player 0 (with its default maps).</summary>
        internal static void Reset()
        {
            Joysticks.Clear();
            playerHelper = null;
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }
    }
}
