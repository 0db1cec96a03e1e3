/*
 * Runs a scene's game mode through an initialize, activate, deactivate and deinitialize lifecycle,
 * forwarding each step to the SceneService components it collects. Initialize gathers services and
 * gives each a reference to this mode. Activate is a coroutine that does nothing unless Initialize
 * ran first, and Deinitialize deactivates before tearing down services and emptying the list. With
 * the self-initialize flag set, Awake initializes and Start registers the scene UI and activates,
 * while OnDestroy always tears down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quarara.UI;

namespace Quarara
{
    public class GameModeBase : MonoBehaviour
    {
        // 인스턴스
        public static GameModeBase Instance { get; private set; }

        // 모드 활성화 상태
        public bool IsActive { get; private set; }

        [SerializeField] protected GameObject _playerControllerPrefab;
        [SerializeField] protected GameObject _defaultPawnPrefab;
        [SerializeField] protected SceneUI _sceneUI;
        /// <summary>
        /// When set, the mode runs its own lifecycle from Awake and Start instead of waiting for
        /// outside calls.
        /// </summary>
        [SerializeField] private bool _selfInitialize;

        /// <summary>
        /// Guards against repeated initialization and against activating or deinitializing before
        /// Initialize has run.
        /// </summary>
        private bool _isInitialized;

        // 씬 UI
        public SceneUI SceneUI
        {
            get { return _sceneUI; }
        }

        /// <summary>
        /// 모드 활성화 전에 초기화
        /// </summary>
        public void Initialize()
        {
            // Repeated calls are no-ops, so services are collected and initialized only once per
            // lifecycle.
            if (_isInitialized)
                return;

            OnInitialize();

            _isInitialized = true;
        }

        /// <summary>
        /// 모드 활성화
        /// </summary>
        /// <returns></returns>
        public IEnumerator Activate()
        {
            // Without prior initialization the coroutine ends at once and IsActive stays false.
            if (!_isInitialized)
                yield break;

            // IsActive becomes true only after the subclass coroutine finishes, so it stays false
            // during any frames that activation spans.
            yield return OnActivate();

            IsActive = true;
        }

        /// <summary>
        /// 모드 비활성화
        /// </summary>
        public void Deactivate()
        {
            if (!IsActive)
                return;

            OnDeactivate();

            IsActive = false;
        }

        /// <summary>
        /// 모드 비활성화 후 리소스 정리
        /// </summary>
        public void Deinitialize()
        {
            if (!_isInitialized)
                return;

            // Deactivate returns early if the mode never became active, so an initialized but
            // inactive mode goes straight to OnDeinitialize.
            Deactivate();
            OnDeinitialize();

            // Resetting the flag lets Initialize run again later.
            _isInitialized = false;
        }

        /// <summary>
        /// 모드에서 기능할 서비스를 형식으로 참조
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>() where T : SceneService
        {
            // Returns the first service in collection order that is T or derives from it, or null
            // if none matches.
            int count = _services.Count;
            for (int i = 0; i < count; i++)
            {
                if (_services[i] is T result)
                    return result;
            }

            return null;
        }

        #region Virtual methods
        protected virtual void OnInitialize()
        {
            CollectServices();
        }

        protected virtual IEnumerator OnActivate()
        {
            for (int i = 0; i < _services.Count; i++)
            {
                _services[i].Activate();
            }

            yield break;
        }

        protected virtual void OnDeactivate()
        {
            for (int i = 0; i < _services.Count; i++)
            {
                _services[i].Deactivate();
            }
        }

        protected virtual void OnDeinitialize()
        {
            for (int i = 0; i < _services.Count; i++)
            {
                _services[i].Deinitialize();
            }

            // Clearing the list means a later Initialize collects services afresh.
            _services.Clear();
        }
        #endregion

        /// <summary>
        /// 서비스 모으기
        /// </summary>
        protected virtual void CollectServices()
        {
            // Passing true includes services on inactive children, and the search also covers this
            // object itself.
            var services = GetComponentsInChildren<SceneService>(true);
            foreach (var service in services)
            {
                AddService(service);
            }
        }

        protected void AddService(SceneService service)
        {
            if (service == null)
            {
                Debug.LogError("Missing service");
                return;
            }

            // Duplicates are rejected with an error, so no service is initialized twice; the scene
            // UI added in Start is refused if it was already collected as a child.
            if (_services.Contains(service))
            {
                Debug.LogError($"Service {service.gameObject.name} already added.");
                return;
            }

            // Each service gets the mode reference before it joins the list and before any
            // Activate call.
            service.Initialize(this);
            _services.Add(service);
        }

        #region Unity Messages
        protected void Awake()
        {
            // Each Awake overwrites the static reference, so the last mode to awaken is the one
            // exposed.
            Instance = this;

            // 자동으로 초기화
            if (_selfInitialize)
                Initialize();
        }

        protected IEnumerator Start()
        {
            if (!_isInitialized)
                yield break;

            if (_selfInitialize && !IsActive)
            {
                AddService(_sceneUI);
                yield return Activate();
            }
        }

        protected void OnDestroy()
        {
            Deinitialize();

            // Clears the static reference only if another mode has not replaced it.
            if (Instance == this)
                Instance = null;
        }
        #endregion

        // 서비스 목록
        List<SceneService> _services = new List<SceneService>();
    }
}
