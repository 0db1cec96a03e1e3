/*
 * Zoom overlay that raises ZoomOut when its button is clicked or Escape is pressed. It then clears
 * the UI selection so later keyboard input does not go to the button.
 */
using System;
using Quarara.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Quarara.JejuSport.UI
{
    public class ZoomView : UIView
    {
        public event Action ZoomOut;

        public void OnClickZoomOut()
        {
            ZoomOut?.Invoke();
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        void Update()
        {
            if(Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                OnClickZoomOut();
            }
        }
    }

}
