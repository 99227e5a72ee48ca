// Stand-in for the Rewired input plug-in's player: actions from its keyboard maps' keys or set by name by the host, and its controller maps.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// An action is active while a key held (UnityEngine.Input) is bound to it in an enabled keyboard map of the player,
    /// or while the host sets it by name (Stubs.RewiredInput, as a pad would). Maps (controller type and id, category,
    /// layout, enabled, bindings) copy their bindings from the input data when they load. Category and layout names
    /// compare without case.
    /// </summary>
    public class Player
    {
        internal Player()
        {
            controllers = new ControllerHelper();
            controllers.maps.LoadDefaultsFor(ReInput.Keyboard);
            controllers.maps.LoadDefaultsFor(ReInput.Mouse);
            foreach (var joystick in ReInput.Joysticks) controllers.maps.LoadDefaultsFor(joystick);
        }

        public ControllerHelper controllers { get; }

        public bool GetButton(string actionName) => Active(actionName);
        public bool GetButtonDown(string actionName) => Active(actionName) && !WasActive(actionName);
        public bool GetButtonUp(string actionName) => !Active(actionName) && WasActive(actionName);

        /// <summary>The host's axis value, else 1 while the action's button is held or a key drives it.</summary>
        public float GetAxis(string actionName)
        {
            float value = RewiredInput.Value(actionName);
            return value == 0f && controllers.maps.KeyActions().Contains(actionName) ? 1f : value;
        }

        bool Active(string action) => RewiredInput.IsActive(action) || controllers.maps.KeyActions().Contains(action);
        bool WasActive(string action) => RewiredInput.WasActive(action) || RewiredInput.KeyActionsLastFrame.Contains(action);

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { maps = new MapHelper(); }

            public MapHelper maps { get; }

            /// <summary>The keyboard, the mouse, or the joystick with that id; null when there is none.</summary>
            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard: return ReInput.Keyboard;
                    case ControllerType.Mouse: return ReInput.Mouse;
                    case ControllerType.Joystick: return ReInput.Joysticks.Find(j => j.id == controllerId);
                    default: return null;
                }
            }

            public sealed class MapHelper
            {
                internal readonly List<RewiredMap> Loaded = new List<RewiredMap>();

                public void ClearAllMaps()
                {
                    RewiredInput.Log("ClearAllMaps()");
                    Loaded.Clear();
                }

                public void ClearMapsInCategory(ControllerType controllerType, string categoryName)
                {
                    RewiredInput.Log($"ClearMapsInCategory({controllerType}, {categoryName})");
                    Loaded.RemoveAll(m => m.Type == controllerType && Same(m.Category, categoryName));
                }

                /// <summary>Replaces the maps of every controller of that type with the player's default maps.</summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    RewiredInput.Log($"LoadDefaultMaps({controllerType})");
                    foreach (var controller in Controllers(controllerType))
                    {
                        RemoveMapsOf(controller);
                        LoadDefaultsFor(controller);
                    }
                }

                /// <summary>Loads a map (enabled), replacing one of the same category and layout; no controller, no map.</summary>
                public void LoadMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    var controller = Controllers(controllerType).Find(c => c.id == controllerId);
                    RewiredInput.Log($"LoadMap({controllerType}, {controllerId}, {categoryName}, {layoutName})" +
                                     (controller == null ? " - no such controller" : ""));
                    if (controller != null) Add(controller, categoryName, layoutName, true);
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
                {
                    RewiredInput.Log($"SetMapsEnabled({state}, {controllerType}, {categoryName}, {layoutName})");
                    foreach (var map in Loaded)
                        if (map.Type == controllerType && Same(map.Category, categoryName) && Same(map.Layout, layoutName))
                            map.Enabled = state;
                }

                /// <summary>
                /// The first keyboard (then mouse) element bound to the action in a loaded map; null when no loaded map
                /// (or no enabled one, with skipDisabledMaps) binds it.
                /// </summary>
                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    foreach (var type in new[] { ControllerType.Keyboard, ControllerType.Mouse })
                        foreach (var map in Loaded)
                        {
                            if (map.Type != type || (skipDisabledMaps && !map.Enabled)) continue;
                            var element = map.Elements.Find(e => e.ActionName == actionName);
                            if (element != null) return element;
                        }
                    return null;
                }

                /// <summary>The actions that the keys held drive through the enabled keyboard maps.</summary>
                internal List<string> KeyActions()
                {
                    var actions = new List<string>();
                    foreach (var map in Loaded)
                        if (map.Type == ControllerType.Keyboard && map.Enabled)
                            foreach (var element in map.Elements)
                                if (Input.GetKey(element.keyCode)) actions.Add(element.ActionName);
                    return actions;
                }

                internal void LoadDefaultsFor(Controller controller)
                {
                    foreach (var (category, layout, enabled) in RewiredInput.DefaultMaps)
                        Add(controller, category, layout, enabled);
                }

                /// <summary>Puts saved maps back, each replacing the loaded one of its controller, category and layout.</summary>
                internal void Restore(List<RewiredMap> saved)
                {
                    foreach (var map in saved)
                    {
                        if (!Controllers(map.Type).Exists(c => c.id == map.ControllerId)) continue;
                        Remove(map.Type, map.ControllerId, map.Category, map.Layout);
                        Loaded.Add(map.Copy());
                    }
                }

                internal void RemoveMapsOf(Controller controller) =>
                    Loaded.RemoveAll(m => m.Type == controller.type && m.ControllerId == controller.id);

                void Add(Controller controller, string category, string layout, bool enabled)
                {
                    Remove(controller.type, controller.id, category, layout);
                    Loaded.Add(new RewiredMap(controller.type, controller.id, category, layout, enabled,
                                              RewiredInput.Bindings(controller.type, category, layout)));
                }

                void Remove(ControllerType type, int controllerId, string category, string layout) =>
                    Loaded.RemoveAll(m => m.Type == type && m.ControllerId == controllerId &&
                                          Same(m.Category, category) && Same(m.Layout, layout));

                static List<Controller> Controllers(ControllerType type)
                {
                    switch (type)
                    {
                        case ControllerType.Keyboard: return new List<Controller> { ReInput.Keyboard };
                        case ControllerType.Mouse: return new List<Controller> { ReInput.Mouse };
                        case ControllerType.Joystick: return new List<Controller>(ReInput.Joysticks);
                        default: return new List<Controller>();
                    }
                }

                static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
