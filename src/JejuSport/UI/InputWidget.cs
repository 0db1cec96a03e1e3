/*
 * Wraps a text input with length limits and a changed-from-initial check, shows the current length
 * against the maximum, and tells listeners when the input turns valid or invalid. InitText sets
 * the baseline and state; each edit then recomputes both the state and the counter.
 */
using System;
using UnityEngine;
using TMPro;
using DG.Tweening;

using InvalidOperationException = System.InvalidOperationException;
using Quarara.UI;
using UnityEngine.Events;

namespace Quarara.JejuSport.UI
{
    public class InputWidget : UIWidget
    {
        private const string White = "ffffff";
        private const string Red = "ff2222";

        [SerializeField]
        private int _minLength = 0;
        [SerializeField]
        private int _maxLength;
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private TMP_Text _lengthText;

        public UnityEvent<bool> OnStateChanged = new UnityEvent<bool>();

        private bool _isCompleted;
        private string _initText = "";

        public bool IsCompleted
        {
            get
            {
                var len = _inputField.text.Length;
                // True only when the length lies in [_minLength, _maxLength] and the text differs
                // from what InitText set; e.g. min 2, max 8, initial "abc": "abc" is false, "ab"
                // true, "a" false.
                return (len >= _minLength && len <= _maxLength) && !Text.Equals(_initText);
            }
        }

        public string Text => _inputField.text;

        public void InitText(string newText = "")
        {
            _initText = newText;
            _inputField.text = newText;
            // The field may already hold newText and raise no change, so the state is taken here.
            _isCompleted = IsCompleted;

            UpdateLength();
        }

        private void UpdateLength()
        {
            // The counter reads "length:max" with the length red when out of range, e.g. max 8 and
            // 9 characters gives a red 9 followed by :8.
            var color = _inputField.text.Length >= _minLength && _inputField.text.Length <= _maxLength ? White : Red;
            _lengthText.text = $"<color=#{color}>{_inputField.text.Length}</color>:{_maxLength}";
        }

        /// <summary>
        /// Raises OnStateChanged only when IsCompleted flips, not on every keystroke.
        /// </summary>
        private void OnValueChangedInput(string text)
        {
            var lastState = _isCompleted;
            _isCompleted = IsCompleted;

            if (lastState != _isCompleted)
            {
                OnStateChanged.Invoke(_isCompleted);
            }

            UpdateLength();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _inputField.onValueChanged.AddListener(OnValueChangedInput);
        }
    }
}
