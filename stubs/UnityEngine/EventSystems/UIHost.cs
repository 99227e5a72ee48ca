// Host API (not Unity's) for the UI stand-ins: the pointer actions a player's mouse would make on UI objects.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stubs
{
    public static class UIHost
    {
        /// <summary>
        /// A mouse click on a UI object: OnPointerDown goes to the first object up from it that handles it, an
        /// interactable Selectable there becomes the current selection, and the Button found up from it invokes onClick
        /// if it is enabled, on an active object and interactable. Returns whether a button was clicked.
        /// </summary>
        public static bool Click(GameObject target)
        {
            var system = EventSystem.current;
            var data = new PointerEventData(system);
            var downTarget = Up(target).FirstOrDefault(go => Handlers<IPointerDownHandler>(go).Any());
            foreach (var handler in Handlers<IPointerDownHandler>(downTarget))
                handler.OnPointerDown(data);

            var selectable = Up(target).Select(go => go.GetComponent<Selectable>()).FirstOrDefault(s => s != null && s.isActiveAndEnabled);
            if (selectable != null && selectable.interactable && system != null)
                system.SetSelectedGameObject(selectable.gameObject);

            var button = Up(target).Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null && b.isActiveAndEnabled);
            if (button == null || !button.interactable)
                return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>The pointer moves onto a UI object: OnPointerEnter on it and each of its parents.</summary>
        public static void PointerEnter(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var go in Up(target).ToList())
                foreach (var handler in Handlers<IPointerEnterHandler>(go))
                    handler.OnPointerEnter(data);
        }

        /// <summary>The pointer leaves a UI object: OnPointerExit on it and each of its parents.</summary>
        public static void PointerExit(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var go in Up(target).ToList())
                foreach (var handler in Handlers<IPointerExitHandler>(go))
                    handler.OnPointerExit(data);
        }

        /// <summary>The components of an object that handle an event: enabled behaviours on an active object, as Unity sends them.</summary>
        internal static List<T> Handlers<T>(GameObject go) where T : class
        {
            if (go == null || !go.activeInHierarchy)
                return new List<T>();
            return go.GetComponents<Component>()
                .Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                .Cast<T>()
                .ToList();
        }

        static IEnumerable<GameObject> Up(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                yield return t.gameObject;
        }
    }
}
