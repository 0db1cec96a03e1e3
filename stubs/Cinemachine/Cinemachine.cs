// Stand-in for Cinemachine (Cinemachine): the brain gives its camera the pose of the most recently enabled live virtual camera.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        static int _lastEnableOrder;
        static readonly List<CinemachineVirtualCamera> _enabled = new List<CinemachineVirtualCamera>();

        static CinemachineVirtualCamera()
        {
            Host.Resetting += () =>
            {
                _lastEnableOrder = 0;
                _enabled.Clear();
            };
        }

        internal int EnableOrder;

        void OnEnable()
        {
            EnableOrder = ++_lastEnableOrder;
            if (!_enabled.Contains(this))
                _enabled.Add(this);
        }

        void OnDisable() => _enabled.Remove(this);

        internal static CinemachineVirtualCamera Live =>
            _enabled.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy)
                .OrderByDescending(c => c.EnableOrder).FirstOrDefault();
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public float BlendTime;

        public CinemachineBlendDefinition(float blendTime) { BlendTime = blendTime; }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        // Unity's default blend lasts 2 s.
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(2f);

        /// <summary>
        /// Snaps straight to the live camera's pose and ignores m_DefaultBlend, unlike Cinemachine,
        /// which blends over the blend time and chooses the live camera by priority first.
        /// </summary>
        void LateUpdate()
        {
            var live = CinemachineVirtualCamera.Live;
            if (live == null)
                return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
