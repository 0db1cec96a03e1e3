/*
 * Runs the LanlenixDay session flow. Activation asks for a nickname when none is stored, then
 * opens character select. Character select calls JoinLanlenixRoom, and the joined-room callback
 * spawns the player's pawn near _startPoint and opens GameplayView. Chat RPCs arrive through
 * IReceivedRPC and are re-raised as ReceivedChat, which the gameplay chat listens to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using Quarara.JejuSport;
using Quarara.JejuSport.UI;
using Quarara.UI;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
namespace Quarara.LanlenixDay
{
    using JejuSport;
    using Quarara.LanlenixDay.UI;

    public class LanlenixGameMode : GameModeBase, IReceivedRPC
    {
        [SerializeField] Transform _startPoint;
        public event Action<PhotonView, string> ReceivedChat;

        public void OnReceivedChat(PhotonView view, string msg)
        {
            ReceivedChat?.Invoke(view, msg);
        }

        /// <summary>
        /// The joined-room handler is subscribed before the join call, so the callback is not
        /// missed. The room is named after the active scene.
        /// </summary>
        public void JoinLanlenixRoom()
        {
            SceneLoader.Instance.JoinedRoomEvent += OnJoinedRoom;
            SceneLoader.Instance.JoinRoomFake(SceneManager.GetActiveScene().name);
        }

        void OnJoinedRoom()
        {
            // A random offset of up to 1 unit on X and Z keeps players spawned together from
            // overlapping. For example, offsets (0.4, -0.7) place the pawn at start + (0.4, 0,
            // -0.7).
            Vector3 spawnPosition = _startPoint.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
            // PhotonNetwork.Instantiate looks the prefab up by name, so only the default pawn
            // prefab's name is passed.
            var lanlenixPawn = PhotonNetwork.Instantiate(_defaultPawnPrefab.name, spawnPosition, _startPoint.rotation);
            
            lanlenixPawn.GetComponent<Pawn>().transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            SceneUI.Open<GameplayView>();
        }

        protected override IEnumerator OnActivate()
        {
            yield return base.OnActivate();

            // A saved nickname skips straight to LanlenixCharacterSelectView.
            if (GameInstance<JejuSport.JejuSportGameInstance>.Instance.Nickname.HasValue())
            {
                SceneUI.Open<LanlenixCharacterSelectView>();
            }
            else
            {
                var view = SceneUI.Open<NicknameView>();
                // Each nickname change is stored on the game instance, so a later activation takes
                // the saved-nickname path.
                view.ChangedNickname += nickname =>
                {
                    GameInstance<JejuSport.JejuSportGameInstance>.Instance.Nickname = nickname;
                };
                view.HasClosed += () =>
                {
                    SceneUI.Open<LanlenixCharacterSelectView>();
                };
            }
        }
    }
}
