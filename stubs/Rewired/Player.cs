// Stand-in for the Rewired input plug-in's player: actions by name (set by the host) and the player's controller maps.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Buttons and axes come from the host (Stubs.RewiredInput) by action name, whatever maps are loaded. The maps
    /// (controller type and id, category, layout, enabled) are kept so the game's calls can be seen, and decide which
    /// key GetFirstElementMapWithAction names. Category and layout names compare without case.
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

        public bool GetButton(string actionName) => RewiredInput.IsActive(actionName);
        public bool GetButtonDown(string actionName) => RewiredInput.IsActive(actionName) && !RewiredInput.WasActive(actionName);
        public bool GetButtonUp(string actionName) => !RewiredInput.IsActive(actionName) && RewiredInput.WasActive(actionName);
        public float GetAxis(string actionName) => RewiredInput.Value(actionName);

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
                /// The first keyboard (then mouse) element bound to the action in a loaded map, from the host's key table
                /// for that map's layout; null when no such map is loaded (or enabled, with skipDisabledMaps).
                /// </summary>
                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    foreach (var type in new[] { ControllerType.Keyboard, ControllerType.Mouse })
                        foreach (var map in Loaded)
                        {
                            if (map.Type != type || (skipDisabledMaps && !map.Enabled)) continue;
                            var key = RewiredInput.KeyFor(map.Layout, actionName);
                            if (key != null && RewiredInput.DeviceOf(key.keyCode) == type) return key;
                        }
                    return null;
                }

                internal void LoadDefaultsFor(Controller controller)
                {
                    foreach (var (category, layout, enabled) in RewiredInput.DefaultMaps)
                        Add(controller, category, layout, enabled);
                }

                internal void RemoveMapsOf(Controller controller) =>
                    Loaded.RemoveAll(m => m.Type == controller.type && m.ControllerId == controller.id);

                void Add(Controller controller, string category, string layout, bool enabled)
                {
                    Loaded.RemoveAll(m => m.Type == controller.type && m.ControllerId == controller.id &&
                                          Same(m.Category, category) && Same(m.Layout, layout));
                    Loaded.Add(new RewiredMap(controller.type, controller.id, category, layout, enabled));
                }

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
