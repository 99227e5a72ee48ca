// Stand-in for UnityEngine.EventSystems (Unity UI events): the current EventSystem with its selected object, event data, and the handler interfaces the scripts implement.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system passed in is dropped, and the data has none of Unity's fields such as
        /// selectedObject, or, for pointer data, position and button, so handlers here get no
        /// details.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Empty here, while Unity's input module processes input each frame, and nothing in this
    /// stub's EventSystem drives one.
    /// </summary>
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        GameObject _selected;
        bool _selecting;

        /// <summary>The EventSystem last made current, else the first enabled one on an active object.</summary>
        public static EventSystem current
        {
            get => _current != null && _current.isActiveAndEnabled
                ? _current
                : Stubs.Engine.Live<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
            set => _current = value;
        }

        public GameObject currentSelectedGameObject => _selected;

        /// <summary>Deselects the old object (its IDeselectHandlers) and selects the new one (its ISelectHandlers).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            if (_selected == selected)
                return;
            _selecting = true;
            try
            {
                var data = new BaseEventData(this);
                foreach (var handler in Stubs.UIHost.Handlers<IDeselectHandler>(_selected))
                    handler.OnDeselect(data);
                _selected = selected;
                foreach (var handler in Stubs.UIHost.Handlers<ISelectHandler>(_selected))
                    handler.OnSelect(data);
            }
            finally
            {
                _selecting = false;
            }
        }
    }
}
