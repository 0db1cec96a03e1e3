/*
 * Character select for LanlenixDay. Enter closes this view and calls
 * LanlenixGameMode.JoinLanlenixRoom, which spawns the pawn.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;
namespace Quarara.LanlenixDay.UI
{

    public class LanlenixCharacterSelectView : Quarara.JejuSport.UI.CharacterSelectView
    {
        protected override void OnClickEnterEvent()
        {
            SceneUI.Close(this);
            (GameModeBase.Instance as LanlenixGameMode).JoinLanlenixRoom();
        }

    }

}
