/*
 * Game mode for the shared multiplayer scene: on initialize it spawns the local player's avatar
 * through Photon at a saved or randomized start point, and on activate it creates the scene UI and
 * registers it as a service. Chat RPCs reach it through OnReceivedChat and are raised again as
 * ReceivedChat.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using Photon.Pun;

using Quarara.UI;

namespace Quarara.JejuSport
{
    public class MultiplayGameMode : GameModeBase, IReceivedRPC
    {
        public JejuPlayerController JejuPlayerController => _playerController;
        private JejuPlayerController _playerController;

        [SerializeField] private GameObject _sceneUIPrefab;
        [SerializeField] private Transform _startPoint;
        [SerializeField] private bool _useSavedPostion = false;

        public event Action<PhotonView, string> ReceivedChat;
        public void OnReceivedChat(PhotonView view, string msg)
        {
            ReceivedChat?.Invoke(view, msg);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Vector3 startPos;
            // A saved position is used once and then cleared, so later entries fall back to the
            // start point; Vector3.zero counts as no saved position.
            if (_useSavedPostion && JejuSportGameInstance.Instance.SavedPosition != Vector3.zero)
            {
                startPos = JejuSportGameInstance.Instance.SavedPosition;
                JejuSportGameInstance.Instance.SavedPosition = Vector3.zero;
            }
            else
            {
                // Scatters spawns within one unit on x and z, so players entering at the same time
                // are less likely to stack.
                startPos = _startPoint.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
            }

            // PhotonNetwork.Instantiate creates the avatar on every client by prefab name; only
            // this client's copy keeps JejuPlayerController enabled.
            _playerController = PhotonNetwork.Instantiate(_defaultPawnPrefab.name, startPos, _startPoint.rotation).GetComponent<JejuPlayerController>();
        }

        protected override IEnumerator OnActivate()
        {
            yield return base.OnActivate();

            _sceneUI = Instantiate(_sceneUIPrefab).GetComponent<SceneUI>();
            AddService(_sceneUI);
            _sceneUI.Activate();
            Debug.Log("MultiplayGameMode::OnActivate");
        }
    }
}
