// Stand-in for the Unity engine (UnityEngine.EventSystems): the current EventSystem, selection, the pointer over an object and the handler interfaces.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        GameObject _hovered;

        void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            // Unlike Unity, which sends OnDeselect to the old object before it changes the
            // selection, this stub switches first, so a deselect handler already reads the new
            // currentSelectedGameObject.
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            var data = new BaseEventData(this);
            Send<IDeselectHandler>(old, h => h.OnDeselect(data));
            Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // The pointer leaves the object last hovered and enters this one, as the input module tells it.
        public void SetHovered(GameObject hovered)
        {
            var data = new PointerEventData(this);
            Send<IPointerExitHandler>(_hovered, h => h.OnPointerExit(data));
            _hovered = hovered;
            Send<IPointerEnterHandler>(hovered, h => h.OnPointerEnter(data));
        }

        static void Send<T>(GameObject target, Action<T> call)
        {
            if (target == null) return;
            foreach (var h in target.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) call(h);
        }
    }
}
