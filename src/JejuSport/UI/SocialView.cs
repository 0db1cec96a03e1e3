/*
 * Drives a social panel with tabs and a chat log that fades out when idle. Chat from
 * MultiplayGameMode.ReceivedChat is escaped, added as a colored line, and the log is scrolled to
 * the bottom. Chat-input, alt-mode and input-field events pause or restart a single fade. That
 * fade is tracked in _chatCoroutine and _tweenID, and StopChatCoroutine clears both before a new
 * fade starts. Controller handlers are attached on open and detached on close, while the chat
 * subscription is made once at initialization.
 */
using DG.Tweening;
using Photon.Pun;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quarara.JejuSport.UI
{
    public class SocialView : Quarara.UI.UIView
    {
        MultiplayGameMode _multiplayGameMode;
        JejuPlayerController _playerController;
        JejuPlayerCharacter _playerCharacter;

        [SerializeField] TabController _tabController;

        [Space, Header("Chat")]
        [SerializeField] TMP_InputField _inputField;
        [SerializeField] ScrollRect _chatScrollRect;
        [SerializeField] TMP_Text _chatText;
        [SerializeField] CanvasGroup _chatCanvasGroup;
        /// <summary>
        /// Time of the last non-empty submit. OnChatInputStarted ignores starts within 0.1 s of it,
        /// so the field is not re-activated right after a send.
        /// </summary>
        float _latestInputTime;
        Coroutine _chatCoroutine;
        /// <summary>
        /// ID of the running fade tween, which is this view through SetId. It is null when no tween
        /// runs.
        /// </summary>
        object _tweenID;
        const string TextColorMe = "#0000FF";
        const string TextColorOther = "#000000";

        /// <summary>
        /// Kills the tween as well as the coroutine, because stopping only the coroutine would
        /// leave a DOFade still running on the canvas group.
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
        /// Example: StartFadeOutChat(1, 3, 2) holds alpha at 1 for 3 s and reaches 0 at 5 s. Both
        /// fields are cleared at the end, so ReceivedChat sees no fade running.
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

        void OnSubmitInput(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _inputField.text = "";
                EventSystem.current.SetSelectedGameObject(null);
                _latestInputTime = Time.time;
                _playerController.SetUIMode(false);
                _playerController.SendChat(text);
            }
            // This runs even for empty text, so an empty submit still restarts the 3 s + 2 s fade
            // but leaves UI mode unchanged.
            StartFadeOutChat(1, 3, 2);
        }

        IEnumerator UpdateChatScrollRect()
        {
            // Waiting for end of frame lets the layout include the new line before scrolling. A
            // normalized position of 0 is the bottom.
            yield return new WaitForEndOfFrame();
            _chatScrollRect.verticalNormalizedPosition = 0f;
        }

        static string EscapeRichText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // A zero-width space after every '<' keeps TextMeshPro from parsing user text as tags,
            // so "<b>" stays visible as typed.
            return value.Replace("<", "<\u200B");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _inputField.onSelect.AddListener(OnSelectInput);
            _inputField.onSubmit.AddListener(OnSubmitInput);

            _multiplayGameMode = GameModeBase.Instance as MultiplayGameMode;
            _multiplayGameMode.ReceivedChat += (PhotonView view, string msg) => {
                var color = view.IsMine ? TextColorMe : TextColorOther;
                _chatText.text += string.Format("\n<color={0}>{1} : {2}</color>", color, EscapeRichText(view.Owner.NickName), EscapeRichText(msg));
                StartCoroutine(UpdateChatScrollRect());
                // Starts a fade (0.7 alpha, 1 s wait, 2 s fade) only outside UI mode and when no
                // fade is running, so typing keeps the log visible.
                if(!_playerController.UIMode && _chatCoroutine == null)
                {
                    StartFadeOutChat(0.7f, 1, 2);
                }
            };
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            _tabController.SelectTab(0);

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
