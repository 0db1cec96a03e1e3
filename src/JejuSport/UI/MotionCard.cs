/*
 * Button that asks the current player controller to play the social motion with id _motionID.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Quarara.JejuSport.UI
{
    [RequireComponent(typeof(Button))]
    public class MotionCard : MonoBehaviour
    {
        [SerializeField]
        private int _motionID = 0;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => 
            {
                (PlayerController.Instance as JejuPlayerController)?.SetSocialMotion(_motionID);
                EventSystem.current.SetSelectedGameObject(null);
            });
        }
    }
}
