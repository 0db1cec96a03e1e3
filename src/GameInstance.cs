using UnityEngine;

namespace Quarara
{
    /// <summary>
    /// One persistent instance per app, kept across scenes. A derived type placed in a scene (such
    /// as LanlenixGameInstance) serves as the Instance of the type it derives from.
    /// </summary>
    public class GameInstance<T> : MonoBehaviour where T : GameInstance<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Only creates a copy from Resources (the prefab named after T) when none exists
                // in the scene; Awake of the new copy sets _instance, so the getter returns it the
                // same call.
                if (_instance == null && !FindObjectOfType<T>())
                {
                    Instantiate(Resources.Load<T>(typeof(T).Name));
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keeps the first instance across scenes and destroys any duplicate placed in a later
        /// scene.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = (T)this;
                DontDestroyOnLoad(gameObject);
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
