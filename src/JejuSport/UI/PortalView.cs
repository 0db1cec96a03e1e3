/*
 * Confirmation dialog for a portal: SetPortalTrigger stores the trigger and shows its destination,
 * OK joins the room named by the trigger's target scene, and cancel closes. The player controller
 * stays in UI mode while the dialog is open.
 */
using AdvancedPeopleSystem;
using UnityEngine;
using Quarara.UI;
using TMPro;
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.EventSystems;

namespace Quarara.JejuSport.UI
{
    public class PortalView : UIView
    {
        private PortalTrigger _portalTrigger;
        [SerializeField]
        private TMP_Text _tmpText;

        public void SetPortalTrigger(PortalTrigger trigger)
        {
            _portalTrigger = trigger;

            // Three scene names map to their own labels; any other name falls through to the last
            // label.
            string destination = trigger.TargetSceneName switch
            {
                "Exhibit_Hall" => "홍보관1",
                "Exhibit_Hall_02" => "홍보관2",
                "Exhibit_Hall_03" => "홍보관3",
                _ => "스타디움"
            };
            _tmpText.text = $"<color=#ffff00>{destination}</color> 으로 \n이동 하시겠습니까?";
        }

        public void OnClickOK()
        {
            var gameIns = GameInstance<JejuSportGameInstance>.Instance;
            // The spawn position is saved before joining only when the trigger asks for it.
            if(_portalTrigger.IsSavePosition)
            {
                gameIns.SavedPosition = _portalTrigger.SpawnPosition.position;
            }
            gameIns.JoinRoom(_portalTrigger.TargetSceneName);
        }

        public void OnClickCancel()
        {
            Close();
            EventSystem.current.SetSelectedGameObject(null);
        }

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

    }
}
