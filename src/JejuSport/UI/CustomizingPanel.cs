using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quarara.JejuSport.UI
{
    /// <summary>
    /// One gender's customizing panel; its switch button asks to switch to the other settings.
    /// </summary>
    public class CustomizingPanel : MonoBehaviour
    {
        public UnityEvent<string> OnSwitchCharacterSettings = new UnityEvent<string>();

        [SerializeField] private Button _switchButton;
        // The settings this panel switches to: "Female" on the male panel, "Male" on the female one.
        [SerializeField] private string _switchSettingsName;

        private void Awake()
        {
            _switchButton.onClick.AddListener(() =>
            {
                OnSwitchCharacterSettings.Invoke(_switchSettingsName);
            });
        }
    }
}
