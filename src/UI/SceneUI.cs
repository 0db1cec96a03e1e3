using UnityEngine;

namespace Quarara.UI
{
    /// <summary>
    /// The scene's UI service: knows the views below it, inactive ones too, and opens, finds and
    /// closes them by type.
    /// </summary>
    public class SceneUI : SceneService
    {
        private UIView[] _views = new UIView[0];

        /// <summary>
        /// Opens and returns the first view assignable to T, or null when there is none.
        /// </summary>
        public T Open<T>() where T : UIView
        {
            T view = Get<T>();
            if (view != null)
                view.Open();

            return view;
        }

        /// <summary>
        /// The first view assignable to T, derived types included, or null.
        /// </summary>
        public T Get<T>() where T : UIView
        {
            for (int i = 0; i < _views.Length; i++)
            {
                if (_views[i] is T result)
                    return result;
            }

            return null;
        }

        public void Close(UIView view)
        {
            if (view != null)
                view.Close();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Includes inactive children, so views left closed can be opened later.
            _views = GetComponentsInChildren<UIView>(true);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Views that the scene or prefab leaves active (the title view, the HUD) open now; the
            // others stay closed until something opens them.
            for (int i = 0; i < _views.Length; i++)
            {
                if (_views[i].gameObject.activeSelf && !_views[i].IsOpen)
                    _views[i].Open();
            }
        }
    }
}
