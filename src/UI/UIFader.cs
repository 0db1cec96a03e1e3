/*
 * Holds a fade duration in seconds and lazily caches the required CanvasGroup; Start and Update
 * are empty.
 */
using UnityEngine;

namespace Quarara.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIFader : MonoBehaviour
    {
        public float _duration = 0.5f;

        private CanvasGroup _cachedCanvasGroup;
        private bool _canvasGroupChecked;
        public CanvasGroup CanvasGroup
        {
            get
            {
                // The checked flag makes the lookup run only once, even when it finds nothing.
                if (!_canvasGroupChecked)
                {
                    _cachedCanvasGroup = GetComponent<CanvasGroup>();
                    _canvasGroupChecked = true;
                }

                return _cachedCanvasGroup;
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
