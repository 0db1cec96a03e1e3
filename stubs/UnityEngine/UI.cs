// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in _listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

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
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>Selects the object and raises the select handlers of the newly selected one.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
                return;
            // Unity also sends deselect to the object selected before; this stub raises only
            // select handlers, including those on disabled components.
            currentSelectedGameObject = selected;
            if (selected != null)
                foreach (var handler in selected.GetComponents<ISelectHandler>())
                    handler.OnSelect(new BaseEventData(this));
        }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity also requires a left-button click and checks parent CanvasGroups; this stub
            // ignores eventData.
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1;
    }
}
