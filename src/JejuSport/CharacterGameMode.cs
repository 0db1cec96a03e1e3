/*
 * Extends the base activation to open character selection, first showing a nickname view when the
 * game instance has no nickname yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quarara.JejuSport.UI;

namespace Quarara.JejuSport
{
    public class CharacterGameMode : GameModeBase
    {
        protected override IEnumerator OnActivate()
        {
            yield return base.OnActivate();

            if (GameInstance<JejuSportGameInstance>.Instance.Nickname.HasValue())
            {
                SceneUI.Open<CharacterSelectView>();
            }
            else
            {
                var nicknameView = SceneUI.Open<NicknameView>();
                // Each nickname change is stored on the game instance, and character selection
                // opens only once the nickname view closes.
                nicknameView.ChangedNickname += (nickname) =>
                {
                    GameInstance<JejuSportGameInstance>.Instance.Nickname = nickname;
                };

                nicknameView.HasClosed += () =>
                {
                    SceneUI.Open<CharacterSelectView>();
                };
            }
        }
    }
}
