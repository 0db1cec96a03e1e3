/*
 * Timed toast. Set Message before opening. The text shows at full alpha for _showTime seconds (3
 * by default), fades out over 1.5 s, and then the view closes itself.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Quarara.JejuSport.UI
{

    public class ToastMessageView : Quarara.UI.UIView
    {
        [SerializeField] TMP_Text _text;
        public string Message { get; set; }
        [SerializeField] float _showTime = 3;

        IEnumerator FadeCoroutine()
        {
            yield return new WaitForSeconds(_showTime);
            yield return CanvasGroup.DOFade(0, 1.5f).WaitForCompletion();
            Close();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            _text.text = Message;
            CanvasGroup.alpha = 1;
            StartCoroutine(FadeCoroutine());
        }
    }
}
