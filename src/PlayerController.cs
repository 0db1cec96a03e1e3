/*
 * Exposes the most recently awakened controller statically and clears it on destroy only if it is
 * still current.
 */
using UnityEngine;

namespace Quarara
{
    public class PlayerController : MonoBehaviour
    {
        public static PlayerController Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
