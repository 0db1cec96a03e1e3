/*
 * Drives a billboard the player can zoom into. When the player comes within range it turns on its
 * collider and outline and may show a toast, and the F key switches to a dedicated virtual camera
 * with a zoom view and back again. After each camera switch, a coroutine waits for the brain's
 * default blend time before opening the next view, and a shared flag blocks selection during that
 * wait. At Start it fetches a text file from a URL, which decides whether a web view or a looping
 * clip sequence is shown.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using System.Collections;
using Cinemachine;
using UnityEngine.Networking;
using Quarara.JejuSport.UI;

namespace Quarara.JejuSport
{
    public class BillboardTrigger : MonoBehaviour, IInteractable
    {
        private JejuPlayerController _playerController;
        private Vector3 _billboardPosition;
        /// <summary>
        /// This is true while the billboard's virtual camera object is active, which OnSelect and
        /// OnDeselect toggle.
        /// </summary>
        private bool Selected => _billboardCamera.gameObject.activeInHierarchy;

        [SerializeField] private Collider _interactableCollider;
        [SerializeField] private float _detactionRange;
        [SerializeField] private CinemachineVirtualCamera _billboardCamera;
        [SerializeField] private Outline _activationOutline;
        
        [Header("Toast")]
        [SerializeField] private string _toastMessage = "전체 화면으로 보시려면 ‘F’키를\n누르거나 마우스를 클릭해주세요";
        [SerializeField] private int _numOfToastShow = 2;
        /// <summary>
        /// Counts the toasts this instance has shown; SetActive compares it with _numOfToastShow.
        /// </summary>
        private int _toastShowCount = 0;
        /// <summary>
        /// Set by ShowDelayingUI for the length of a camera blend; while it is true, OnSelect
        /// returns false and the F key is ignored.
        /// </summary>
        private bool _unableSelect = false;

        [Header("Streaming")]
        [SerializeField] private string _streamingUrl;
        [SerializeField] private WebViewClick _webViewClick;
        [SerializeField] private SequenceVideoPlayer _sequenceVideoPlayer;

        IEnumerator ShowDelayingUI(bool isZoomIn) // true : Zoom in , false : Zoom out
        {
            _unableSelect = true;
            // Waits for the default blend time so that the next view opens only once the camera
            // transition has finished.
            yield return new WaitForSeconds(Camera.main.GetComponent<CinemachineBrain>().m_DefaultBlend.BlendTime);

            if (isZoomIn)
            {
                var ui = GameModeBase.Instance.SceneUI.Open<ZoomView>();
                // OnDeselect removes this handler again, so each zoom-in leaves at most one
                // subscription.
                ui.ZoomOut += OnDeselect;
            }
            else 
            {
                GameModeBase.Instance.SceneUI.Open<GameplayView>();
            }

            _unableSelect = false;
        }

        /// <summary>
        /// Expects at least three non-empty lines: a start date, an end date and a web address. If
        /// the current local time falls between the two dates, inclusive, the address is given to
        /// the web view and the view is shown. A failed request, empty text, unparsable dates or a
        /// time outside the window plays the video sequence instead.
        /// </summary>
        IEnumerator GetStreamingData()
        {
            using UnityWebRequest www = UnityWebRequest.Get(_streamingUrl);
            yield return www.SendWebRequest();
            
            if(www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                _sequenceVideoPlayer.Play();
            }
            else
            {
                string downloadText = www.downloadHandler.text;
                bool isActivate = false;
                if (string.IsNullOrEmpty(downloadText) == false)
                {
                    Debug.Log($"download text : {downloadText}");
                    // Splits on both CR and LF, so any line ending gives the same lines.
                    var lineTexts = downloadText.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Dates follow the current culture; text that does not parse leaves the videos on.
                    if (lineTexts.Length >= 3
                        && System.DateTime.TryParse(lineTexts[0], out System.DateTime startDate)
                        && System.DateTime.TryParse(lineTexts[1], out System.DateTime endDate))
                    {
                        if (startDate <= System.DateTime.Now && endDate >= System.DateTime.Now)
                        {
                            isActivate = true;
                            _webViewClick.InitialUrl = lineTexts[2];
                            _webViewClick.gameObject.SetActive(true);
                        }
                    }
                }

                if (isActivate == false)
                {
                    _sequenceVideoPlayer.Play();
                }
            }
        }

        public InteractionType GetInteractionType()
        {
            return InteractionType.RaycastHit;
        }
        public ActivationType GetActivationType()
        {
            return ActivationType.Self;
        }

        public bool IsActivated()
        {
            return _interactableCollider.enabled;
        }

        public void SetActive(bool isActive)
        {
            if (isActive)
            {
                _interactableCollider.enabled = true;
                if (!(_activationOutline is null))
                    _activationOutline.enabled = true;

                // With _numOfToastShow set to 2, the toast appears on the first two entries into
                // range and never from the third entry on.
                if (_toastShowCount < _numOfToastShow)
                {
                    ToastMessageView toastUI = GameModeBase.Instance.SceneUI.Get<ToastMessageView>();
                    toastUI.Message = _toastMessage;
                    toastUI.Open();

                    ++_toastShowCount;
                }
            }
            else
            {
                _interactableCollider.enabled = false;
                if (!(_activationOutline is null))
                    _activationOutline.enabled = false;
            }
        }

        public bool OnSelect(PlayerController controller)
        {
            // Refuses a new selection while the blend from the previous zoom-in or zoom-out is
            // still running.
            if (_unableSelect)
                return false;

            _playerController.SetUIMode(true);
            _billboardCamera.gameObject.SetActive(true);
            // The null-conditional skips the close when Get returns no gameplay view.
            GameModeBase.Instance.SceneUI.Get<GameplayView>()?.Close();

            StartCoroutine(ShowDelayingUI(true));
            return true;
        }

        public void OnDeselect()
        {
            _playerController.SetUIMode(false);
            _billboardCamera.gameObject.SetActive(false);
            var ui = GameModeBase.Instance.SceneUI.Get<ZoomView>();
            ui.ZoomOut -= OnDeselect;
            ui.Close();

            // ShowDelayingUI(false) reopens the gameplay view once the zoom-out blend ends.
            StartCoroutine(ShowDelayingUI(false));
        }

        void Awake()
        {
            // Cached once; the range checks in Update use this position rather than the current
            // transform.
            _billboardPosition = this.transform.position;

            if (_interactableCollider is null)
            {
                Debug.Log("_interactableCollider is null");
            }
            else 
            {
                // The collider and outline start off, so the billboard stays inactive until Update
                // finds the player in range.
                _interactableCollider.enabled = false;
            }

            if (!(_activationOutline is null))
                _activationOutline.enabled = false;
        }

        private void Start()
        {
            StartCoroutine(GetStreamingData());
        }

        protected void Update()
        {
            // `is null` catches only a field that was never assigned, while the later `== null`
            // also catches a Unity object that has been destroyed. The `as` cast gives null when
            // the instance is not a JejuPlayerController, so the lookup is tried again next frame.
            if (_playerController is null)
            {
                _playerController = PlayerController.Instance as JejuPlayerController;
                return;
            }
            if (_playerController == null) return;

            float distance = Vector3.Distance(_billboardPosition, _playerController.transform.position);
            if (IsActivated())
            {
                if (distance > _detactionRange)
                {
                    SetActive(false);
                }
            }
            else 
            {
                if (distance <= _detactionRange)
                {
                    SetActive(true);
                }
            }

            // F is handled only when the player is in range and no UI element holds focus, so
            // pressing F while a UI control has focus does not toggle the zoom.
            if (IsActivated() && EventSystem.current.currentSelectedGameObject == null)
            {
                if (Selected == false && _unableSelect == false && Keyboard.current.fKey.wasPressedThisFrame)
                {
                    OnSelect(_playerController);
                    // Returning here keeps the same key press from also reaching the deselect
                    // check below in this frame.
                    return;
                }

                if (Selected == true && _unableSelect == false && Keyboard.current.fKey.wasPressedThisFrame)
                {
                    OnDeselect();
                }
            }
        }
    }
}
