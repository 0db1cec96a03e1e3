/*
 * In-game HUD for LanlenixDay, with chat, a zoom camera toggle and an exit prompt. Chat comes from
 * LanlenixGameMode.ReceivedChat, is escaped, added in yellow for the local player and white for
 * others, and the log scrolls down. The log fades out when idle through one fade tracked by
 * _chatCoroutine and _tweenID, which StopChatCoroutine clears before any restart. Zoom swaps the
 * default panel for a virtual camera and cancel button, with UI mode on. Controller events are
 * bound on open and unbound on close.
 */
using System.Collections;
using DG.Tweening;
using Photon.Pun;
using TMPro;
using Quarara.JejuSport;
using UnityEngine;
using UnityEngine.UI;

namespace Quarara.LanlenixDay.UI
{
    public class GameplayView : Quarara.UI.UIView
    {
        LanlenixGameMode _lanlenixGameMode;
        JejuPlayerController _playerController;
        JejuPlayerCharacter _playerCharacter;
        
        [Header("Chat")]
        [SerializeField] TMP_InputField _inputField;
        [SerializeField] ScrollRect _chatScrollRect;
        [SerializeField] TMP_Text _chatText;
        [SerializeField] GameObject _zoomVirtaulCamera;
        [SerializeField] GameObject _defaultPanel;
        [SerializeField] CanvasGroup _chatCanvasGroup;
        [SerializeField] GameObject _zoomCancelButton;
        [SerializeField] Button _zoomButton;
        /// <summary>
        /// Time of the last non-empty send. Chat-input starts within 0.1 s of it are ignored.
        /// </summary>
        float _latestInputTime;
        Coroutine _chatCoroutine;
        object _tweenID;
        const string TextColorMe = "#f7ee04";
        const string TextColorOther = "#ffffff";

        public void SetActiveZoomButton(bool isActive)
        {
            _zoomButton.gameObject.SetActive(isActive);
        }
        public void OnClickExit()
        {
            SceneUI.Open<ExitView>();
        }

        /// <summary>
        /// Zoom and cancel toggle the same three objects in opposite directions, and UI mode
        /// follows zoom.
        /// </summary>
        void OnClickZoom()
        {
            _playerController.SetUIMode(true);
            _defaultPanel.SetActive(false);
            _zoomVirtaulCamera.SetActive(true);
            _zoomCancelButton.SetActive(true);
        }
        void OnClickZoomCancel()
        {
            _playerController.SetUIMode(false);
            _defaultPanel.SetActive(true);
            _zoomVirtaulCamera.SetActive(false);
            _zoomCancelButton.SetActive(false);
        }

        /// <summary>
        /// Both the DOFade tween and its coroutine must stop, or a killed coroutine would leave the
        /// tween fading the log.
        /// </summary>
        void StopChatCoroutine()
        {
            if (_tweenID != null)
            {
                DOTween.Kill(_tweenID);
                _tweenID = null;
            }

            if (_chatCoroutine != null)
            {
                StopCoroutine(_chatCoroutine);
                _chatCoroutine = null;
            }
        }

        void StartFadeOutChat(float initAlpha, float delay, float duration)
        {
            StopChatCoroutine();
            _chatCoroutine = StartCoroutine(FadeOutChat(initAlpha, delay, duration));
        }

        /// <summary>
        /// Example: StartFadeOutChat(1, 4, 2) from OnOpen keeps the log opaque 4 s and hides it at
        /// 6 s. Clearing both fields at the end lets incoming chat start a new fade.
        /// </summary>
        IEnumerator FadeOutChat(float initAlpha, float delay, float duration)
        {
            _chatCanvasGroup.alpha = initAlpha;
            yield return new WaitForSeconds(delay);
            var tweener = _chatCanvasGroup.DOFade(0, duration).SetId(this);
            _tweenID = tweener.id;
            yield return tweener.WaitForCompletion();
            _tweenID = null;
            _chatCoroutine = null;
        }

        /// <summary>
        /// Alt mode pins the log fully visible, and leaving it fades after 2 s over 2 s.
        /// </summary>
        void OnChangedAltMode(bool isAltMode)
        {
            if (isAltMode)
            {
                StopChatCoroutine();
                _chatCanvasGroup.alpha = 1;
            }
            else
            {
                StartFadeOutChat(1, 2, 2);
            }
        }

        void OnChatInputStarted()
        {
            if (Time.time > _latestInputTime + 0.1f)
            {
                _inputField.ActivateInputField();
                StopChatCoroutine();
                _chatCanvasGroup.alpha = 1;
            }
        }

        void OnSelectInput(string text)
        {
            _playerController.SetUIMode(true);
        }

        /// <summary>
        /// An empty submit skips the send but still restarts the 3 s + 2 s fade.
        /// </summary>
        void OnSubmitInput(string text)
        {
            if(!string.IsNullOrEmpty(text))
            {
                _inputField.text = "";
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                _latestInputTime = Time.time;
                _playerController.SetUIMode(false);
                _playerController.SendChat(text);
            }
            StartFadeOutChat(1, 3, 2);
        }

        IEnumerator UpdateChatScrollRect()
        {
            // Scrolls after the frame's layout so the new line is counted. 0 is the bottom.
            yield return new WaitForEndOfFrame();
            _chatScrollRect.verticalNormalizedPosition = 0f;
        }

        static string EscapeRichText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Inserting a zero-width space after each '<' makes tags in names or messages show as
            // text instead of styling the log.
            return value.Replace("<", "<\u200B");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _inputField.onSelect.AddListener(OnSelectInput);
            _inputField.onSubmit.AddListener(OnSubmitInput);

            _lanlenixGameMode = GameModeBase.Instance as LanlenixGameMode;
            _lanlenixGameMode.ReceivedChat += (PhotonView view, string msg) => {
                var color = view.IsMine ? TextColorMe : TextColorOther;
                _chatText.text += string.Format("\n<color={0}>{1} : {2}</color>", color, EscapeRichText(view.Owner.NickName), EscapeRichText(msg));
                StartCoroutine(UpdateChatScrollRect());
                // Incoming chat shows the log at 0.7 alpha for 1 s, then fades it over 2 s. This
                // happens only outside UI mode and when no fade is already running.
                if(!_playerController.UIMode && _chatCoroutine == null)
                {
                    StartFadeOutChat(0.7f, 1, 2);
                }
            };
            _zoomButton.onClick.AddListener(OnClickZoom);
            _zoomCancelButton.GetComponent<Button>().onClick.AddListener(OnClickZoomCancel);
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            _playerController = PlayerController.Instance as JejuPlayerController;
            _playerController.ChatInputStarted += OnChatInputStarted;
            _playerController.ChangedAltMode += OnChangedAltMode;

            StartFadeOutChat(1, 4, 2);
        }

        protected override void OnClose()
        {
            base.OnClose();

            _playerController.ChatInputStarted -= OnChatInputStarted;
            _playerController.ChangedAltMode -= OnChangedAltMode;
        }
    }
}
