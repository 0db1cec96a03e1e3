/*
 * Two-state toggle widget that shows one of two objects for on and off and flips on each button
 * click, raising ChangedOnOff with the new state. Init sets the state and visuals without raising
 * the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quarara.UI
{
    [RequireComponent(typeof(Button))]
    public class UISwitchButton : UIWidget
    {
        private Button _button;
        [SerializeField] private GameObject _on;
        [SerializeField] private GameObject _off;

        public event System.Action<bool> ChangedOnOff;

        private bool _isOn;

        public void Init(bool isOn)
        {
            _isOn = isOn;
            if (_isOn)
                On();
            else
                Off();
        }

        private void On()
        {
            _on.SetActive(true);
            _off.SetActive(false);
        }

        private void Off()
        {
            _on.SetActive(false);
            _off.SetActive(true);
        }

        private void SwitchState()
        {
            _isOn = !_isOn;
            if (_isOn)
                On();
            else
                Off();
            // The event fires after the visuals switch, so listeners see the new state already
            // shown.
            ChangedOnOff?.Invoke(_isOn);
        }

        protected override void OnInitialize()
        {
            _button = GetComponent<Button>();
            // The click listener is wired in the widget's initialization hook rather than in
            // Awake.
            _button.onClick.AddListener(() =>
            {
                SwitchState();
                // Clearing the event system's selection leaves the button unselected after each
                // click.
                EventSystem.current.SetSelectedGameObject(null);
            });
        }
    }
}
