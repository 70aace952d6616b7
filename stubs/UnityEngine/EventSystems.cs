// Stand-in for the Unity engine (UnityEngine.EventSystems): the current EventSystem, selection and the handler interfaces.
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

        void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            var data = new BaseEventData(this);
            if (old != null)
                foreach (var h in old.GetComponents<IDeselectHandler>())
                    if (Live(h)) h.OnDeselect(data);
            if (selected != null)
                foreach (var h in selected.GetComponents<ISelectHandler>())
                    if (Live(h)) h.OnSelect(data);
        }

        static bool Live(object handler)
        {
            return !(handler is Behaviour b) || b.isActiveAndEnabled;
        }
    }
}
