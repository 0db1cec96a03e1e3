/*
 * Keeps an NPC seated. The "Sitting" parameter is hashed once in Awake, and Start sets it to true.
 */
using UnityEngine;
namespace Quarara.LanlenixDay
{
    public class SittingNPC : MonoBehaviour
    {
        // 앉아있는 애니메이션을 자동실행
        private int _animIDSitting;
        private Animator _animator;

         
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _animIDSitting = Animator.StringToHash("Sitting");
        }
        private void Start()
        {
            _animator.SetBool(_animIDSitting, true);
        }
    }
}
