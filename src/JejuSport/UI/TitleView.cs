/*
 * Title screen that starts transparent and fades in over _fadeDuration each time it opens. The
 * enter button is hidden at first and appears 2 s after opening. Pressing it loads
 * "CharacterScene".
 */
using DG.Tweening;
using Quarara.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarara.JejuSport.UI
{
    public class TitleView : UIView
    {
        [SerializeField] Button _enterButton;
        public float _fadeDuration = 1;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            CanvasGroup.alpha = 0;
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            _enterButton.gameObject.SetActive(false);
            CanvasGroup.DOFade(1, _fadeDuration);
            StartCoroutine(Next());
        }

        IEnumerator Next()
        {
            yield return new WaitForSeconds(2);
            _enterButton.gameObject.SetActive(true);
            _enterButton.onClick.AddListener(() =>
            {
                SceneManager.LoadScene("CharacterScene");

            });
        }
    }
}
