/*
 * Runs a networked room transition behind a fade. It fades to black, connects to Photon if needed
 * and leaves any current room. It can also load a scene, then joins or creates a room matched by a
 * hash of the name, and fades back. The OnJoinedRoom and OnLeftRoom callbacks set _inRoom, and the
 * coroutines poll it to wait for each step. The loader is a persistent singleton created from
 * Resources on demand and destroyed at the end of each fade-out, so each transition runs on a
 * fresh copy.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

namespace Quarara.JejuSport
{
    public class SceneLoader : MonoBehaviourPunCallbacks
    {
        private static SceneLoader _instance;

        public static SceneLoader Instance
        {
            get
            {
                // When no loader exists, a copy is instantiated from the "SceneLoader" Resources
                // prefab; its Awake assigns _instance, and that value is what the getter returns.
                if (_instance == null && !FindObjectOfType<SceneLoader>())
                {
                    DontDestroyOnLoad(Instantiate(Resources.Load<SceneLoader>("SceneLoader")).gameObject);
                }

                return _instance;
            }
        }

        [SerializeField] private CanvasGroup _fadeCanvasGroup;

        [SerializeField] private TMP_Text _debugText;

        private float _fadeDuration = 1.0f;

        public float FadeDuration
        {
            get { return _fadeDuration; }
            set { _fadeDuration = value; }
        }

        /// <summary>
        /// Mirrors room membership as reported by the Photon callbacks below; the WaitUntil
        /// conditions in both coroutines read it.
        /// </summary>
        private bool _inRoom = false;
        
        public event System.Action JoinedRoomEvent;

        public void JoinRoom(string loadSceneName)
        {
            // The object is activated first because a coroutine cannot be started on an inactive
            // GameObject.
            gameObject.SetActive(true);
            StartCoroutine(JoinRoomCoroutine(loadSceneName));
        }

        public void JoinRoomFake(string roomName)
        {
            gameObject.SetActive(true);
            StartCoroutine(JoinRoomFakeCoroutine(roomName));
        }


        private IEnumerator JoinRoomCoroutine(string loadSceneName)
        {
            yield return FadeIn(); // with no timeout
            // Version update
            if (PhotonNetwork.IsConnected == false)
            {
                PhotonNetwork.GameVersion = GameInstance<JejuSportGameInstance>.Instance.PhotonGameVersion;
                PhotonNetwork.ConnectUsingSettings();

                yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);
            }
            
            // Seeded from the current state, so the wait after LeaveRoom ends only once OnLeftRoom
            // clears it.
            _inRoom = PhotonNetwork.InRoom;
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
                yield return new WaitUntil(() => _inRoom == false);

                // Wait until connected to master
                yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);
            }

            // Load scene
            yield return SceneManager.LoadSceneAsync(loadSceneName);
            
            // Join or create room
            int hash = loadSceneName.GetHashCode();
            // The player limit is cast to byte, so values above 255 wrap around; for example, 300
            // becomes 44.
            byte maxPlayers = (byte)GameInstance<JejuSportGameInstance>.Instance.PhotonMaxPlayer;

            // The "m" property carries the name hash and is listed for the lobby. As a result,
            // JoinRandomOrCreateRoom matches only rooms made for the same name, filling existing
            // ones first and otherwise creating a room with these options.
            RoomOptions roomOptions = new RoomOptions
            {
                MaxPlayers = maxPlayers, CustomRoomProperties = new Hashtable() { { "m", hash } },
                CustomRoomPropertiesForLobby = new [] { "m" }
            };
            Hashtable sceneProperties = new Hashtable() { { "m", hash } };
            
            PhotonNetwork.JoinRandomOrCreateRoom(sceneProperties, maxPlayers, MatchmakingMode.FillRoom,
                null, null, null, roomOptions);
            // OnJoinedRoom sets the flag, so the game mode is initialized and activated only after
            // the room has been joined.
            yield return new WaitUntil(() => _inRoom == true);
            
            // Initialize scene after join or create
            GameModeBase.Instance.Initialize();
            yield return GameModeBase.Instance.Activate(); // with no timeout
            yield return FadeOut(); // with no timeout
        }

        /// <summary>
        /// Repeats the connect and leave steps of JoinRoomCoroutine, but loads no scene and does
        /// not initialize the game mode; the room is matched by the hash of roomName.
        /// </summary>
        private IEnumerator JoinRoomFakeCoroutine(string roomName)
        {
            yield return FadeIn(); // with no timeout

            // Version update
            if (PhotonNetwork.IsConnected == false)
            {
                PhotonNetwork.GameVersion = GameInstance<JejuSportGameInstance>.Instance.PhotonGameVersion;
                PhotonNetwork.ConnectUsingSettings();

                yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);
            }

            _inRoom = PhotonNetwork.InRoom;
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
                yield return new WaitUntil(() => _inRoom == false);

                // Wait until connected to master
                yield return new WaitUntil(() => PhotonNetwork.IsConnectedAndReady);
            }

            // Join or create room
            int hash = roomName.GetHashCode();
            byte maxPlayers = (byte)GameInstance<JejuSportGameInstance>.Instance.PhotonMaxPlayer;

            RoomOptions roomOptions = new RoomOptions
            {
                MaxPlayers = maxPlayers, CustomRoomProperties = new Hashtable() { { "m", hash } },
                CustomRoomPropertiesForLobby = new [] { "m" }
            };
            Hashtable sceneProperties = new Hashtable() { { "m", hash } };
            PhotonNetwork.JoinRandomOrCreateRoom(sceneProperties, maxPlayers, MatchmakingMode.FillRoom,
                null, null, null, roomOptions);
            yield return new WaitUntil(() => _inRoom == true);
            yield return FadeOut(); // with no timeout
        }

        private IEnumerator FadeIn()
        {
            // The alpha is forced to the start value so the tween always covers the full range,
            // even if an earlier fade stopped partway.
            _fadeCanvasGroup.alpha = 0.0f;
            yield return _fadeCanvasGroup.DOFade(1.0f, FadeDuration).WaitForCompletion();
        }

        private IEnumerator FadeOut()
        {
            _fadeCanvasGroup.alpha = 1.0f;
            yield return _fadeCanvasGroup.DOFade(0.0f, FadeDuration).WaitForCompletion();
            gameObject.SetActive(false);
            // Destroying the loader ends its singleton role, so the next access to Instance
            // creates a new copy.
            Destroy(gameObject);
        }

        public override void OnConnectedToMaster()
        {
            base.OnConnectedToMaster();
            Debug.Log("[Photon] OnConnectedToMaster");
        }
        public override void OnDisconnected(DisconnectCause cause)
        {
            base.OnDisconnected(cause);
            Debug.Log($"[Photon] OnDisconnected : {cause.ToString()}");
        }
        public override void OnJoinedRoom()
        {
            base.OnJoinedRoom();
            Debug.Log($"[Photon] OnJoinedRoom : {PhotonNetwork.CurrentRoom.Name}");
            _inRoom = true;
            
            JoinedRoomEvent?.Invoke();
        }
        public override void OnLeftRoom()
        {
            base.OnLeftRoom();
            Debug.Log("[Photon] OnLeftRoom");
            _inRoom = false;
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if(_instance != this)
            {
                // A second loader, such as one placed in a newly loaded scene, destroys itself so
                // that only the first loader remains.
                Destroy(gameObject);
            }
        }

        private void Update()
        {
            // Shows the Photon client state on the debug text every frame.
            _debugText.text = PhotonNetwork.NetworkClientState.ToString();
        }
    }
}
