using System;
using UnityEngine;

namespace Quarara.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIView : UIWidget
    {
        // True from Open to Close.
        public bool IsOpen { get; private set; }

        // Raised after the view has closed and its object is inactive.
        public event Action HasClosed;

        private SceneUI _cachedSceneUI;
        private bool _sceneUIChecked;
        /// <summary>
        /// The SceneUI above this view, looked up once (inactive parents included).
        /// </summary>
        public SceneUI SceneUI
        {
            get
            {
                if (!_sceneUIChecked)
                {
                    _cachedSceneUI = GetComponentInParent<SceneUI>(true);
                    _sceneUIChecked = true;
                }

                return _cachedSceneUI;
            }
        }

        private CanvasGroup _cachedCanvasGroup;
        private bool _canvasGroupChecked;
        /// <summary>
        /// Looks the CanvasGroup up once; the flag stops a null result from being fetched again.
        /// </summary>
        public CanvasGroup CanvasGroup
        {
            get
            {
                if (!_canvasGroupChecked)
                {
                    _cachedCanvasGroup = GetComponent<CanvasGroup>();
                    _canvasGroupChecked = true;
                }

                return _cachedCanvasGroup;
            }
        }

        public void Open()
        {
            if (IsOpen)
                return;

            IsOpen = true;
            // Activating first wakes a view left inactive, so OnInitialize has run before OnOpen.
            gameObject.SetActive(true);
            OnOpen();
        }

        public void Close()
        {
            if (!IsOpen)
                return;

            IsOpen = false;
            OnClose();
            gameObject.SetActive(false);
            HasClosed?.Invoke();
        }

        #region Virtual methods
        protected virtual void OnOpen()
        {
        }

        protected virtual void OnClose()
        {
        }
        #endregion
    }
}
