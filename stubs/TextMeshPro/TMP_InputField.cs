// Stand-in for TextMesh Pro (TMPro): the input field; typed text goes to the selected field and Enter submits it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SubmitEvent onSubmit = new SubmitEvent();

        // The frame in which ActivateInputField selected the field, so the Enter that opened it does not also submit it.
        int _activatedFrame = -1;

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
                return;
            if (eventSystem.currentSelectedGameObject == gameObject)
                return;
            eventSystem.SetSelectedGameObject(gameObject);
            _activatedFrame = Time.frameCount;
        }

        public void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(m_Text);
        }

        void Update()
        {
            var eventSystem = EventSystem.current;
            var keyboard = Keyboard.current;
            if (eventSystem == null || keyboard == null || eventSystem.currentSelectedGameObject != gameObject)
                return;
            if (keyboard.enterKey.wasPressedThisFrame && _activatedFrame != Time.frameCount)
                onSubmit.Invoke(m_Text);
        }
    }
}
