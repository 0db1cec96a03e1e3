/*
 * Runs a full-screen scene transition: it fades a canvas in, unloads every other loaded scene,
 * loads NextSceneName additively, fades back out and then sets IsFinish. Both statics are shared
 * state: NextSceneName is read when the load starts, and IsFinish is reset in Awake.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening;

namespace Quarara.JejuSport
{
    public class LoadingScene : MonoBehaviour
    {
        public static string NextSceneName;
        public static bool IsFinish;

        [SerializeField] private CanvasGroup _fadeCanvasGroup;
        [SerializeField] private float _fadeDuration = 1f;

        /// <summary>
        /// Cleared by the DOTween completion callback; the coroutine polls it to wait out each
        /// fade.
        /// </summary>
        private bool _isFading;

        public void FadeIn()
        {
            _isFading = true;
            _fadeCanvasGroup.alpha = 0;

            _fadeCanvasGroup.DOFade(1f, _fadeDuration).OnComplete(() => _isFading = false);
        }

        public void FadeOut()
        {
            _isFading = true;

            _fadeCanvasGroup.alpha = 1f;
            _fadeCanvasGroup.DOFade(0f, _fadeDuration).OnComplete(() => _isFading = false);
        }

        private IEnumerator LoadNextSceneCoroutine()
        {
            FadeIn();
            while (_isFading)
            {
                yield return null;
            }

            // Walks from the last index down, so the indices of scenes not yet visited stay valid
            // as each unload completes.
            for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene == gameObject.scene)
                    continue;

                yield return SceneManager.UnloadSceneAsync(scene);
            }
            yield return new WaitForSeconds(1);

            // Additive, so this scene and its coroutine stay to fade out and set IsFinish.
            var loadSceneOp = SceneManager.LoadSceneAsync(NextSceneName, LoadSceneMode.Additive);
            Debug.Log("allowSceneActivation : " + loadSceneOp.allowSceneActivation.ToString());

            yield return loadSceneOp;

            yield return new WaitForSeconds(1);

            FadeOut();
            while (_isFading)
            {
                yield return null;
            }            

            IsFinish = true;
        }

        private void Awake()
        {
            // Resets the static flag, so a new loading scene starts unfinished even after an
            // earlier one finished.
            IsFinish = false;
            _isFading = false;
        }

        private void Start()
        {
            StartCoroutine(LoadNextSceneCoroutine());
        }
    }
}
