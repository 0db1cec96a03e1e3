/*
 * Turns a collider on while the player is within a set distance of this object and off once they
 * move away, and reports that collider's state as the activation flag. Start caches the object's
 * position and switches the collider off. Update then reads the singleton player controller every
 * frame and compares its distance to the range.
 */
using UnityEngine;

namespace Quarara.JejuSport
{
    public class ActiveTriggerByPlayer : MonoBehaviour
    {
        [SerializeField] private float _detactionRange;
        [SerializeField] private Collider _interactableCollider;
        private PlayerController _controller;
        /// <summary>
        /// This is captured once in Start, so moving the object afterwards does not move the centre
        /// of detection.
        /// </summary>
        private Vector3 _position; 

        public bool IsActivated()
        {
            return _interactableCollider.enabled;
        }

        protected virtual void Start()
        {
            _position = this.transform.position;
            
            if (_interactableCollider is null)
            {
                Debug.Log("_interactableCollider is null");
            }
            else
            {
                _interactableCollider.enabled = false;
            }
        }

        protected virtual void Update()
        {
            if (_controller == null)
            {
                // The player may spawn after this object, or be destroyed, so the lookup retries
                // every frame until one is found.
                _controller = PlayerController.Instance;
                return;
            }

            // Enabling uses <= and disabling uses >, so with a range of 5 a distance of exactly 5
            // keeps the collider on. The state changes only when the distance crosses the range.
            float distance = Vector3.Distance(_position, _controller.transform.position);
            if (!(_interactableCollider is null))
            {
                if (_interactableCollider.enabled)
                {
                    if (distance > _detactionRange)
                    {
                        _interactableCollider.enabled = false;
                    }
                }
                else
                {
                    if (distance <= _detactionRange)
                    {
                        _interactableCollider.enabled = true;
                    }
                }
            }
        }
    }
}
