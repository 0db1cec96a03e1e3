using UnityEngine;

namespace Quarara.UI
{
    /// <summary>
    /// A part of the scene that the game mode moves through initialize, activate, deactivate and
    /// deinitialize; each step is guarded as GameModeBase guards its own, so repeated calls do
    /// nothing.
    /// </summary>
    public class SceneService : MonoBehaviour
    {
        public bool IsActive { get; private set; }

        private bool _isInitialized;

        public void Initialize(GameModeBase gameMode)
        {
            if (_isInitialized)
                return;

            OnInitialize();

            _isInitialized = true;
        }

        public void Activate()
        {
            // Without Initialize, or when already active, nothing happens.
            if (!_isInitialized || IsActive)
                return;

            OnActivate();

            IsActive = true;
        }

        public void Deactivate()
        {
            if (!IsActive)
                return;

            OnDeactivate();

            IsActive = false;
        }

        public void Deinitialize()
        {
            if (!_isInitialized)
                return;

            // Deactivated before it is deinitialized.
            Deactivate();
            OnDeinitialize();

            _isInitialized = false;
        }

        #region Virtual methods
        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        protected virtual void OnDeinitialize()
        {
        }
        #endregion
    }
}
