/*
 * Animator state behaviour that resets a named float parameter to zero whenever its state exits;
 * the enter and move hooks do nothing.
 */
using UnityEngine;

namespace Quarara.JejuSport
{
    public class SocialState : StateMachineBehaviour
    {
        public string parameterName;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        virtual public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetFloat(parameterName, 0);
        }
    }
}
