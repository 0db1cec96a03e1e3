/*
 * Opens the portal view when the player walks into this trigger. It hands the view this component,
 * so the view can read the target scene, the spawn point and the save-position flag.
 */
using UnityEngine;
using Quarara.JejuSport.UI;

namespace Quarara.JejuSport
{
    public class PortalTrigger : MonoBehaviour
    {
        [SerializeField] private string _targetSceneName;
        [SerializeField] private Transform _spawnPosition;
        [SerializeField] private bool _isSavePosition;

        public Transform SpawnPosition => _spawnPosition;
        public string TargetSceneName => _targetSceneName;
        public bool IsSavePosition => _isSavePosition;

        private float _delayTime;

        private void Start()
        {
            _delayTime = Time.time + 2.0f;
        }

        private void OnTriggerEnter(Collider other)
        {
            // _delayTime is the Start time plus 2 seconds, so any entry before then does nothing.
            if (_delayTime > Time.time) return;

            // Both the tag and identity with PlayerController.Instance are checked, so other
            // objects tagged "Player" do not open the view.
            if (other.gameObject.tag == "Player" && other.gameObject == PlayerController.Instance.gameObject)
            {
                var ui = GameModeBase.Instance.SceneUI.Get<PortalView>();
                ui.SetPortalTrigger(this);
                ui.Open();
            }
        }
    }
}
