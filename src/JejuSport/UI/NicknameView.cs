/*
 * Dialog for entering or changing a nickname: the apply buttons follow the input widget's
 * completion state, and applying raises ChangedNickname with the typed text before closing. OnOpen
 * picks title, button layout and prefill by whether a nickname is already stored.
 */
using System;
using UnityEngine;
using Quarara.UI;
using TMPro;
using Photon.Pun;
using UnityEngine.UI;

namespace Quarara.JejuSport.UI
{
    public class NicknameView : UIView
    {
        [SerializeField]
        private TMP_Text _title;

        [SerializeField]
        private GameObject _oneButton;
        [SerializeField]
        private GameObject _twoButton;
        [SerializeField]
        private Button[] _applyButtons;

        [SerializeField]
        private InputWidget _inputWidget;

        public event Action<string> ChangedNickname;

        public void Cancel()
        {
            Close();
        }

        private void Apply()
        {
            ChangedNickname?.Invoke(_inputWidget.Text);
            Close();
        }

        private void OnChangedInputState(bool isCompleted)
        {
            for(int i = 0; i < _applyButtons.Length;i++)
            {
                _applyButtons[i].interactable = isCompleted;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _inputWidget.OnStateChanged.AddListener(OnChangedInputState);
            for (int i = 0; i < _applyButtons.Length; i++)
            {
                _applyButtons[i].onClick.AddListener(Apply);
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            var nickname = GameInstance<JejuSportGameInstance>.Instance.Nickname;
            // With a stored nickname the two-button layout shows and the field is prefilled; since
            // IsCompleted is false while the text equals that prefill, apply stays disabled until
            // it is edited.
            if(nickname.HasValue())
            {
                _title.text = "닉네임 변경";

                _oneButton.SetActive(false);
                _twoButton.SetActive(true);

                _inputWidget?.InitText(GameInstance<JejuSportGameInstance>.Instance.Nickname);
            }
            else
            {
                _title.text = "닉네임 등록";

                _oneButton.SetActive(true);
                _twoButton.SetActive(false);

                // Starting from an empty baseline, apply stays disabled until something is typed,
                // because empty text equals the initial text.
                _inputWidget?.InitText();
            }

            // Sets the buttons from the current state directly, so they are right on open even if
            // no state change is raised.
            OnChangedInputState(_inputWidget.IsCompleted);
        }
    }
}
