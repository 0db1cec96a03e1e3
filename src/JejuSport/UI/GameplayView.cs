/*
 * Runs the in-game HUD: a chat panel that fades out after idle periods, a mute toggle bound to the
 * audio mixer, and an exit button. OnInitialize hooks the input field and the game mode's chat
 * feed once. OnOpen fetches the player controller and subscribes to its chat-start and alt-mode
 * events, and OnClose removes them again. Every timed fade goes through StartFadeOutChat, which
 * first cancels any running fade, so at most one coroutine and one tween drive the canvas group's
 * alpha at a time.
 */
using AdvancedPeopleSystem;
using Cinemachine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using JetBrains.Annotations;
using Photon.Chat;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Quarara.LanlenixDay.UI;
using Quarara.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Quarara.JejuSport.UI
{
    public class GameplayView : UIView
    {
        private MultiplayGameMode _multiplayGameMode;
        private JejuPlayerController _playerController;
        private JejuPlayerCharacter _playerCharacter;

        [SerializeField]
        private TabController _tabController;

        [Space, Header("Chat")]
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private ScrollRect _chatScrollRect;
        [SerializeField]
        private TMP_Text _chatText;
        [SerializeField]
        private CanvasGroup _chatCanvasGroup;

        [SerializeField]
        private UISwitchButton _muteButton;

        /// <summary>
        /// Reads the mixer's exposed Master parameter; at or below -80 dB, the mixer's floor, sound
        /// counts as muted.
        /// </summary>
        private bool IsMute 
        { 
            get
            {
                GameInstance<JejuSportGameInstance>.Instance.AudioMixer.GetFloat("Master" , out var value);
                return value <= -80.0f;
            }
        }

        public void OnChangedMute(bool muted)
        {
            GameInstance<JejuSportGameInstance>.Instance.SetAudioMuted(muted);
        }

        public void OnClickExit()
        {
            SceneUI.Open<ExitView>();
        }

        /// <summary>
        /// Rich-text colours for chat lines: own messages use the first, everyone else's the
        /// second.
        /// </summary>
        const string TextColorMe = "#0000FF";
        const string TextColorOther = "#000000";
        /// <summary>
        /// Time.time of the last non-empty submit, which OnChatInputStarted uses to ignore a start
        /// arriving within 0.1 s of it.
        /// </summary>
        private float _latestInputTime;
        private Coroutine _chatCoroutine;
        /// <summary>
        /// DOTween id of the running fade (this view), kept so StopChatCoroutine can kill it; null
        /// when no fade tween is running.
        /// </summary>
        private object _tweenID;

        /// <summary>
        /// Kills the tween before stopping the coroutine, with complete false so alpha stays where
        /// the fade left it; both fields are nulled so later checks see no fade running.
        /// </summary>
        private void StopChatCoroutine()
        {
            if (_tweenID != null)
            {
                DOTween.Kill(_tweenID, complete: false);
                _tweenID = null;
            }

            if (_chatCoroutine != null)
            {
                StopCoroutine(_chatCoroutine);
                _chatCoroutine = null;
            }
        }

        private void StartFadeOutChat(float initAlpha, float delay, float duration)
        {
            StopChatCoroutine();
            _chatCoroutine = StartCoroutine(FadeOutChat(initAlpha, delay, duration));
        }

        /// <summary>
        /// Shows the chat at initAlpha, waits delay seconds, then tweens alpha to 0 over duration;
        /// e.g. (1, 3, 2) keeps it fully visible for 3 s and has it gone at 5 s. Nulling
        /// _chatCoroutine at the end is what lets ReceivedChat start a new fade.
        /// </summary>
        private IEnumerator FadeOutChat(float initAlpha, float delay, float duration)
        {
            _chatCanvasGroup.alpha = initAlpha;
            yield return new WaitForSeconds(delay);
            var tweener = _chatCanvasGroup.DOFade(0.0f, duration).SetId(this);
            _tweenID = tweener.id;
            yield return tweener.WaitForCompletion();
            _tweenID = null;
            _chatCoroutine = null;
        }

        /// <summary>
        /// Alt mode pins the chat fully visible; leaving it restarts the fade after a 2 s delay.
        /// </summary>
        private void OnChangedAltMode(bool isAltMode)
        {
            if (isAltMode)
            {
                StopChatCoroutine();
                _chatCanvasGroup.alpha = 1.0f;
            }
            else
            {
                StartFadeOutChat(1.0f, 2.0f, 2.0f);
            }
        }

        private void OnChatInputStarted()
        {
            // E.g. a submit at 10.00 s means a start at 10.05 s is ignored, while one at 10.2 s
            // opens the field.
            if (Time.time > _latestInputTime + 0.1f)
            {
                _inputField.ActivateInputField();
                StopChatCoroutine();
                _chatCanvasGroup.alpha = 1.0f;
            }
        }

        private void OnSelectInput(string text)
        {
        }

        private void OnSubmitInput(string text)
        {
            // Empty submits skip sending but still fall through to the fade restart below.
            if (!string.IsNullOrEmpty(text))
            {
                _inputField.text = "";
                EventSystem.current.SetSelectedGameObject(null);

                _latestInputTime = Time.time;

                _playerController.SetUIMode(false);
                _playerController.SendChat(text);
            }

            StartFadeOutChat(1.0f, 3.0f, 2.0f);
        }

        private IEnumerator UpdateChatScrollRect()
        {
            // Waits for the end of the frame so the appended text is laid out before scrolling; 0
            // is the bottom, showing the newest line.
            yield return new WaitForEndOfFrame();
            _chatScrollRect.verticalNormalizedPosition = 0.0f;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _inputField.onSelect.AddListener(OnSelectInput);
            _inputField.onSubmit.AddListener(OnSubmitInput);

            _multiplayGameMode = GameModeBase.Instance as MultiplayGameMode;
            // Each message appends a coloured "name : text" line; a fade starts at 0.7 alpha only
            // outside UI mode and when none is running, so a burst of messages doesn't keep
            // restarting it.
            _multiplayGameMode.ReceivedChat += (view, msg) => 
            {
                string color = view.IsMine ? TextColorMe : TextColorOther;
                _chatText.text += string.Format("\n<color={0}>{1} : {2}</color>", color, view.Owner.NickName, msg);

                StartCoroutine(UpdateChatScrollRect());

                if (_playerController.UIMode == false && _chatCoroutine == null)
                {
                    StartFadeOutChat(0.7f, 3.0f, 2.0f);
                }
            };
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Each opening starts on the first tab.
            _tabController.SelectTab(0);

            _playerController = PlayerController.Instance as JejuPlayerController;
            _playerController.ChatInputStarted += OnChatInputStarted;
            _playerController.ChangedAltMode += OnChangedAltMode;

            // The button starts from the mixer's current state, so it matches a mute set
            // elsewhere.
            _muteButton.Init(IsMute);
            _muteButton.ChangedOnOff += OnChangedMute;

            // After opening, chat stays fully visible for 4 s, then fades over 2 s.
            StartFadeOutChat(1.0f, 4.0f, 2.0f);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Removes exactly the handlers OnOpen added, so reopening doesn't attach them twice.
            _playerController.ChatInputStarted -= OnChatInputStarted;
            _playerController.ChangedAltMode -= OnChangedAltMode;
            _muteButton.ChangedOnOff -= OnChangedMute;
        }
    }
}
