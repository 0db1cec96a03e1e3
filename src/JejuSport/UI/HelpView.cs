/*
 * Help overlay that keeps the player controller in UI mode while open; pressing F1 or Escape while
 * it is active closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using Quarara.UI;
using UnityEngine.EventSystems;

namespace Quarara.JejuSport.UI
{
    public class HelpView : UIView
    {
        protected override void OnOpen()
        {
            base.OnOpen();
            (PlayerController.Instance as JejuPlayerController).SetUIMode(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            (PlayerController.Instance as JejuPlayerController).SetUIMode(false);
        }

        private void Update()
        {
            if(Keyboard.current.f1Key.wasPressedThisFrame || Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                Close();
                // Clearing the selection leaves no UI element focused for later key presses.
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
}
