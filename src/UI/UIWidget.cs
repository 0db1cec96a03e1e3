using UnityEngine;

namespace Quarara.UI
{
    public class UIWidget : MonoBehaviour
    {
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Runs once, when the widget first wakes, so a widget left inactive initializes when it is
        /// first shown.
        /// </summary>
        private void Awake()
        {
            OnInitialize();
        }
    }
}
