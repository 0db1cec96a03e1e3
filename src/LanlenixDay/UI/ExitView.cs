/*
 * Exit confirmation. Opening saves the player's current UI mode and forces UI mode on. OK quits
 * the application. Cancel closes the view, restores the saved mode and clears the UI selection.
 */
using Quarara.JejuSport;
using Quarara.UI;
using UnityEngine;

namespace Quarara.LanlenixDay.UI
{

    public class ExitView : UIView
    {
        JejuPlayerController _playerController;

        bool _prevUIMode;

        public void OnClickOK()
        {
            Application.Quit();
        }

        public void OnClickCancel()
        {
            Close();
            _playerController.SetUIMode(_prevUIMode);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            _playerController = PlayerController.Instance as JejuPlayerController;
            _prevUIMode = _playerController.UIMode;
            _playerController.SetUIMode(true);
        }
    }
}
