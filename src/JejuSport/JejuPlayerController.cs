/*
 * Drives the locally owned networked avatar each frame: it reads keyboard and mouse through the
 * Input System, moves a CharacterController with jumping, gravity, sprint and autorun, turns a
 * follow target for the virtual camera, and feeds Animator parameters. Cursor lock state is the
 * shared switch: movement, jump and camera look read input only while the cursor is Locked, and UI
 * mode, Alt mode and sitting all confine it. Awake disables copies not owned by this client, so
 * Update and LateUpdate run only for the local player. Interactables are chosen either by clicking
 * them through a raycast or by standing in their trigger and pressing F.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Photon.Pun;

using Quarara.LanlenixDay;
using Quarara.LanlenixDay.UI;
using Quarara.UI;

using Quarara.JejuSport.UI;

namespace Quarara.JejuSport
{
    /// <summary>
    /// Implements Sitable through Sit and StandUp; the Sitting animator bool they set is the
    /// sitting state that every other method reads.
    /// </summary>
    [RequireComponent(typeof(CharacterController), typeof(PlayerInput))]
    public class JejuPlayerController : PlayerController, Sitable
    {
        [Header("Player")]
        [Tooltip("Move speed of the character in m/s")]
        public float MoveSpeed = 2.0f;
        [Tooltip("Sprint speed of the character in m/s")]
        public float RunSpeed = 5.335f;
        [Tooltip("How fast the character turns to face movement direction")]
        [Range(0.0f, 0.3f)]
        public float RotationSmoothTime = 0.12f;
        [Tooltip("Acceleration and deceleration")]
        public float SpeedChangeRate = 10.0f;

        [Header("Camera Look")]
        [Tooltip("How far in degrees can you move the camera up")]
        public float TopClamp = 70.0f;
        [Tooltip("How far in degrees can you move the camera down")]
        public float BottomClamp = -30.0f;
        [Tooltip("For locking the camera position on all axis")]
        public bool LockCameraPosition = false;
        [Tooltip("Multiplier for Pointer.delta values when adding to rotation.")]
        public float MouseLookSensitivity = 0.1f;
        /// <summary>
        /// Added to the look input each frame an arrow key is held, before MouseLookSensitivity
        /// scales it, so the default turns 0.5 degrees per frame.
        /// </summary>
        public float KeyboardLookSensitivity = 5.0f;
        [Tooltip("Additional degress to override the camera. Useful for fine tuning camera position when locked")]
        public float CameraAngleOverride = 0.0f;
        
        [Space(10)]
        [Tooltip("The height the player can jump")]
        public float JumpHeight = 1.2f;
        [Tooltip("The character uses its own gravity value. The engine default is -9.81f")]
        public float Gravity = -15.0f;

        [Space(10)]
        [Tooltip("Time required to pass before being able to jump again. Set to 0f to instantly jump again")]
        public float JumpTimeout = 0.5f;
        [Tooltip("Time required to pass before entering the fall state. Useful for walking down stairs")]
        public float FallTimeout = 0.15f;

        [Header("Player Grounded")]
        [Tooltip("If the character is grounded or not. Not part of the CharacterController built in grounded check")]
        public bool Grounded = true;
        [Tooltip("Useful for rough ground")]
        public float GroundedOffset = -0.14f;
        [Tooltip("The radius of the grounded check. Should match the radius of the CharacterController")]
        public float GroundedRadius = 0.28f;
        [Tooltip("What layers the character uses as ground")]
        public LayerMask GroundLayers;

        private CharacterController _characterController;
        [SerializeField] private Animator _animator = null;
        private float _speed;
        private float _animationBlend;
        /// <summary>
        /// Last movement heading as yaw in degrees; it is kept when input stops, so the player
        /// slows down along that heading.
        /// </summary>
        private float _targetRotation = 0.0f;
        private float _rotationVelocity;
        /// <summary>
        /// Vertical speed in m/s, integrated by DoJumpAndGravity and applied by Move.
        /// </summary>
        private float _verticalVelocity;
        private float _terminalVelocity = 53.0f;
        /// <summary>
        /// Used both to snap small animation blend values to zero and as the smallest squared look
        /// input that counts.
        /// </summary>
        private const float _threshold = 0.01f;
        /// <summary>
        /// Follow target angles in degrees: x is pitch and y is yaw.
        /// </summary>
        private Vector2 _rotation = Vector2.zero;
        /// <summary>
        /// Toggled by right click in Move; cleared by any WASD input and by SetUIMode when UI mode
        /// is on or the player is seated.
        /// </summary>
        private bool _isAutoRun;

        /// <summary>
        /// Animator parameter hashes filled by AssignAnimationIDs in Awake; they stay zero on
        /// remote copies.
        /// </summary>
        private int _animIDSpeed;
        private int _animIDGrounded;
        private int _animIDJump;
        private int _animIDFreeFall;
        private int _animIDMotionSpeed;
        private int _animIDSocial;
        private int _animIDSitting;

        /// <summary>
        /// Counts down while grounded; a jump is allowed only once it reaches zero, and it resets
        /// to JumpTimeout while airborne.
        /// </summary>
        private float _jumpTimeoutDelta;
        /// <summary>
        /// Counts down while airborne; FreeFall is set only after it drops below zero, and it
        /// resets to FallTimeout while grounded.
        /// </summary>
        private float _fallTimeoutDelta;

        public bool UIMode => _UIMode;
        private GameObject _mainCamera;
        private Mouse _mouse;
        private Keyboard _keyboard;
        /// <summary>
        /// While true, Update ignores Enter, left clicks, F1, F and starting Alt mode, and
        /// DoSocialMotion ignores the digit keys.
        /// </summary>
        private bool _UIMode;
        /// <summary>
        /// While true the cursor is confined, which stops movement and look input until Alt is
        /// released.
        /// </summary>
        private bool _AltMode;

        private PhotonView _photonView;
        [SerializeField] private GameObject _virtualCamera;
        [SerializeField] private Transform _followVirtaulCamera;

        public event Action ChatInputStarted;
        /// <summary>
        /// Raised with true when Alt mode starts and with false when it ends.
        /// </summary>
        public event Action<bool> ChangedAltMode;

        /// <summary>
        /// Interactable whose trigger the player is inside; it is set active while it is the
        /// current target.
        /// </summary>
        private IInteractable _interactionTarget;
        /// <summary>
        /// Interactable currently selected with F; while set, entering other triggers changes
        /// nothing, and pressing F again deselects it.
        /// </summary>
        private IInteractable _selectedInteractionTarget;
        [SerializeField]
        private GameObject _sittingCamera;

        /// <summary>
        /// IsSittingMotion and HasSitting both read the Sitting animator bool that Sit and StandUp
        /// write.
        /// </summary>
        private bool IsSittingMotion()
        {
            return _animator.GetBool(_animIDSitting);
        }

        private bool HasSocialMotion()
        {
            // A nonzero Social value means a gesture is playing; sitting also counts, so no
            // gesture can start while seated.
            return _animator.GetFloat(_animIDSocial) != 0 || _animator.GetBool(_animIDSitting);
        }

        private bool HasSitting()
        {
            return _animator.GetBool(_animIDSitting);
        }

        public void SendChat(string msg)
        {
            // Asks Photon to call the RPC named Chat on every client's copy of this view, the
            // sender included.
            _photonView.RPC("Chat", RpcTarget.All, msg);
        }

        public void SetUIMode(bool mode)
        {
            _UIMode = mode;

            // Sitting keeps the cursor confined even when UI mode is switched off, so closing a
            // window while seated does not relock it.
            if (_UIMode || HasSitting())
            {
                Cursor.lockState = CursorLockMode.Confined;
                // Cancelling autorun here means it does not resume once the cursor is locked
                // again.
                _isAutoRun = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        public void SetSocialMotion(int motionID)
        {
            // Ignored while airborne or while a gesture or sitting is active; unlike
            // DoSocialMotion, it does not check UI mode or UI focus.
            if(Grounded && !HasSocialMotion())
                _animator.SetFloat(_animIDSocial, motionID);
        }

        private void AssignAnimationIDs()
        {
            _animIDSpeed = Animator.StringToHash("Speed");
            _animIDGrounded = Animator.StringToHash("Grounded");
            _animIDJump = Animator.StringToHash("Jump");
            _animIDFreeFall = Animator.StringToHash("FreeFall");
            _animIDMotionSpeed = Animator.StringToHash("MotionSpeed");
            _animIDSocial = Animator.StringToHash("Social");
            _animIDSitting = Animator.StringToHash("Sitting");
        }

        private void DoSocialMotion()
        {
            // The selected-object check keeps digit keys typed into a focused UI field from
            // starting gestures.
            if (!Grounded
                || _UIMode
                || HasSocialMotion()
                || EventSystem.current.currentSelectedGameObject != null)
                return;

            // Keys 1 to 8 map to the matching SocialMotionType; if several are pressed in one
            // frame, the lowest digit wins. Zero means no key, so nothing is written.
            int motion = 0;
            if (_keyboard.digit1Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_1;
            else if (_keyboard.digit2Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_2;
            else if (_keyboard.digit3Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_3;
            else if (_keyboard.digit4Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_4;
            else if (_keyboard.digit5Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_5;
            else if (_keyboard.digit6Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_6;
            else if (_keyboard.digit7Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_7;
            else if (_keyboard.digit8Key.wasPressedThisFrame)
                motion = (int)SocialMotionType.Social_8;

            if (motion != 0)
            {                
                _animator.SetFloat(_animIDSocial, motion);
            }
        }

        private void Move()
        {
            // While seated the player neither moves, turns nor falls, though DoJumpAndGravity
            // still updates its timers and speed.
            if (IsSittingMotion())
                return;

            Vector2 inputVector = Vector2.zero;
            // Keys are read only with a locked cursor and no focused UI element, so UI mode, Alt
            // mode and typing leave inputVector at zero and the player slows to a stop.
            if (Cursor.lockState == CursorLockMode.Locked
                && EventSystem.current.currentSelectedGameObject == null)
            {
                if (_mouse.rightButton.wasPressedThisFrame)
                {
                    _isAutoRun = !_isAutoRun;
                }

                // If A and D are both held, A wins; likewise W wins over S. Each axis is -1, 0 or
                // 1.
                inputVector.x += _keyboard.aKey.isPressed ? -1 : _keyboard.dKey.isPressed ? 1 : 0;
                inputVector.y += _keyboard.wKey.isPressed ? 1 : _keyboard.sKey.isPressed ? -1 : 0;

                // Any movement key cancels autorun in the same frame it is pressed.
                if (_isAutoRun && inputVector != Vector2.zero)
                    _isAutoRun = false;

                if (_isAutoRun)
                    inputVector.y = 1;
            }

            // Autorun always uses RunSpeed, with or without Shift.
            bool isRunning = _keyboard.leftShiftKey.isPressed | _isAutoRun;

            float targetSpeed = (inputVector == Vector2.zero ? 0.0f : (isRunning ? RunSpeed : MoveSpeed));

            // current horizontal speed ref: Vector3.velocity
            float currentHorizontalSpeed = new Vector3(_characterController.velocity.x, 0.0f, _characterController.velocity.z).magnitude;

            // accelerate or decelerate to target speed
            float speedOffset = 0.1f;
            float inputMagnitude = 1f;
            // Example with target 5.335, current speed 2, SpeedChangeRate 10 and a 0.02 s frame:
            // the Lerp factor 0.2 gives 2.667. Within 0.1 of the target, the speed snaps to it
            // instead.
            if (currentHorizontalSpeed < targetSpeed - speedOffset || currentHorizontalSpeed > targetSpeed + speedOffset)
            {
                _speed = Mathf.Lerp(currentHorizontalSpeed, targetSpeed * inputMagnitude, Time.deltaTime * SpeedChangeRate);

                // round speed to 3 decimal places
                _speed = Mathf.Round(_speed * 1000f) / 1000f;
            }
            else
            {
                _speed = targetSpeed;
            }

            // Normalized, so a diagonal such as (1, 1) moves at the same speed as a single key.
            Vector3 inputDirection = new Vector3(inputVector.x, 0.0f, inputVector.y).normalized;

            if (inputVector != Vector2.zero)
            {
                // The heading is the input angle plus the camera yaw, so W moves where the camera
                // faces and D alone gives 90 degrees to the camera's right.
                _targetRotation = Mathf.Atan2(
                                                        inputDirection.x
                                                        , inputDirection.z
                                                        ) * Mathf.Rad2Deg + _mainCamera.transform.eulerAngles.y;

                // SmoothDampAngle eases toward the heading across the 360 degree wrap; the body
                // turns only while there is input.
                float rotation = Mathf.SmoothDampAngle(transform.eulerAngles.y, _targetRotation, ref _rotationVelocity, RotationSmoothTime);
                transform.rotation = Quaternion.Euler(0.0f, rotation, 0.0f);
            }

            // Uses the stored heading even with no input, so deceleration carries on in the last
            // direction.
            Vector3 targetDirection = Quaternion.Euler(0.0f, _targetRotation, 0.0f) * Vector3.forward;

            // move the player
            _characterController.Move(targetDirection.normalized * (_speed * Time.deltaTime) +
                             new Vector3(0.0f, _verticalVelocity, 0.0f) * Time.deltaTime);

            // The blend follows targetSpeed rather than the actual speed, and it snaps to zero
            // below 0.01 so idle is reached exactly.
            _animationBlend = Mathf.Lerp(_animationBlend, targetSpeed, Time.deltaTime * SpeedChangeRate);
            if (_animationBlend < _threshold) _animationBlend = 0f;

            _animator.SetFloat(_animIDSpeed, _animationBlend);
            // inputMagnitude is always 1 here, so MotionSpeed stays constant.
            _animator.SetFloat(_animIDMotionSpeed, inputMagnitude);
        }

        private void CheckGrounded()
        {
            Vector3 spherePosition = new Vector3(transform.position.x, transform.position.y - GroundedOffset, transform.position.z);
            // Trigger colliders are ignored, so interaction triggers do not count as ground.
            Grounded = Physics.CheckSphere(spherePosition, GroundedRadius, GroundLayers, QueryTriggerInteraction.Ignore);
            _animator.SetBool(_animIDGrounded, Grounded);
        }
        
        /// <summary>
        /// Reads Grounded as left by the previous frame's CheckGrounded, since Update calls this
        /// first.
        /// </summary>
        private void DoJumpAndGravity()
        {
            if (Grounded)
            {
                bool doKeyJump = false;
                if (Cursor.lockState == CursorLockMode.Locked 
                    && EventSystem.current.currentSelectedGameObject == null)
                    doKeyJump = _keyboard.spaceKey.wasPressedThisFrame;

                _fallTimeoutDelta = FallTimeout;
                _animator.SetBool(_animIDJump, false);
                _animator.SetBool(_animIDFreeFall, false);

                // A small downward speed keeps the controller pressed to the ground instead of
                // letting velocity build up while standing.
                if (_verticalVelocity < 0.0f)
                    _verticalVelocity = -2f;

                if (doKeyJump && _jumpTimeoutDelta <= 0.0f)
                {
                    // v = sqrt(2gh): with JumpHeight 1.2 and Gravity -15, sqrt(1.2 * -2 * -15) = 6
                    // m/s upward.
                    _verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
                    _animator.SetBool(_animIDJump, true);
                }

                if(_jumpTimeoutDelta >= 0.0f)
                    _jumpTimeoutDelta-= Time.deltaTime;
            }
            else
            {
                // Resetting while airborne means the JumpTimeout cooldown starts on landing.
                _jumpTimeoutDelta = JumpTimeout;

                if (_fallTimeoutDelta >= 0.0f)
                    _fallTimeoutDelta -= Time.deltaTime;
                else
                    _animator.SetBool(_animIDFreeFall,true);
            }

            // Gravity is negative, so each second of falling adds 15 m/s of downward speed at the
            // default value.
            if (_verticalVelocity < _terminalVelocity)
                _verticalVelocity += Gravity * Time.deltaTime;
        }

        private void ProcessCameraLook()
        {
            // Look is ignored with an unlocked cursor, so UI mode and Alt mode freeze the camera.
            if (Cursor.lockState != CursorLockMode.Locked)
                return;

            Vector2 lookInput = _mouse.delta.ReadValue();
            lookInput.y = -lookInput.y; // 마우스 Y를 반전

            if (_keyboard.leftArrowKey.isPressed)
                lookInput.x -= KeyboardLookSensitivity;
            if (_keyboard.rightArrowKey.isPressed)
                lookInput.x += KeyboardLookSensitivity;
            if (_keyboard.upArrowKey.isPressed)
                lookInput.y -= KeyboardLookSensitivity;
            if (_keyboard.downArrowKey.isPressed)
                lookInput.y += KeyboardLookSensitivity;

            // A squared magnitude below 0.01 counts as no input.
            if (lookInput.sqrMagnitude >= _threshold && !LockCameraPosition)
            {
                _rotation.y += lookInput.x * MouseLookSensitivity;
                _rotation.x += lookInput.y * MouseLookSensitivity;
            }

            // Yaw has no limit, so ClampAngle only wraps it by one turn; pitch is kept between
            // BottomClamp and TopClamp.
            _rotation.y = ClampAngle(_rotation.y, float.MinValue, float.MaxValue);
            _rotation.x = ClampAngle(_rotation.x, BottomClamp, TopClamp);
            // The rotation is set in world space every frame, so the camera target does not turn
            // with the body.
            _followVirtaulCamera.rotation = Quaternion.Euler(_rotation.x + CameraAngleOverride, _rotation.y, 0.0f);
        }

        /// <summary>
        /// Wraps by one turn only: 370 becomes 10, -400 becomes -40 and 800 becomes 440, then the
        /// result is clamped.
        /// </summary>
        private static float ClampAngle(float lfAngle, float lfMin, float lfMax)
        {
            if (lfAngle < -360f) lfAngle += 360f;
            if (lfAngle > 360f) lfAngle -= 360f;
            return Mathf.Clamp(lfAngle, lfMin, lfMax);
        }

        /// <summary>
        /// Ends Alt mode and relocks the cursor unless UI mode or sitting still needs it confined.
        /// </summary>
        void ReleaseAltMode()
        {
            _AltMode = false;
            ChangedAltMode?.Invoke(_AltMode);

            if (!_UIMode && !HasSitting())
                Cursor.lockState = CursorLockMode.Locked;
        }

        public void Sit(Transform sitting)
        {
            // Snaps to the seat transform; Move stops while seated, so the CharacterController
            // does not move the player off it.
            transform.position = sitting.position;
            transform.rotation = sitting.rotation;
            _animator.SetBool(_animIDSitting, true);
            GameModeBase.Instance.SceneUI.Get<Quarara.LanlenixDay.UI.GameplayView>().SetActiveZoomButton(true);
            Cursor.lockState = CursorLockMode.Confined;

            // Aligns the follow target with the seat while ProcessCameraLook is skipped; _rotation
            // is left untouched, so the earlier view comes back after StandUp.
            _followVirtaulCamera.localRotation = Quaternion.identity;

            _sittingCamera.SetActive(true);
        }

        public void StandUp()
        {
            // Sets Locked without checking _UIMode, unlike SetUIMode and ReleaseAltMode.
            _animator.SetBool(_animIDSitting, false);
            GameModeBase.Instance.SceneUI.Get<Quarara.LanlenixDay.UI.GameplayView>().SetActiveZoomButton(false);
            Cursor.lockState = CursorLockMode.Locked;

            _sittingCamera.SetActive(false);
        }

        /// <summary>
        /// Only the owning client keeps this component enabled; remote copies skip base.Awake and
        /// all input setup.
        /// </summary>
        protected override void Awake()
        {
            _photonView = GetComponent<PhotonView>();

            if (!_photonView.IsMine)
            {
                enabled = false;
                return;
            }

            base.Awake();

            _mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            _characterController = GetComponent<CharacterController>();
            AssignAnimationIDs();

            // Enables this avatar's virtual camera only for the local player.
            _virtualCamera.SetActive(true);

            // The current mouse and keyboard are cached once here, and Update reads them every
            // frame.
            _mouse = Mouse.current;
            _keyboard = Keyboard.current;            

            Cursor.lockState = CursorLockMode.Locked;
        }

        private void Update()
        {
            // Without an EventSystem the selected-object checks cannot run, so the whole frame is
            // skipped, gravity and movement included.
            if (EventSystem.current == null)
                return;

            if (!_UIMode && _keyboard.enterKey.wasPressedThisFrame)
                ChatInputStarted?.Invoke();

            if (!_UIMode && _mouse.leftButton.wasPressedThisFrame)
            {
                RaycastHit hitInfo;
                // Casts from the cursor position through Camera.main for up to 60 units, hitting
                // only the Interactable layer.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(_mouse.position.ReadValue()), out hitInfo, maxDistance: 60f, LayerMask.GetMask("Interactable")))
                {
                    IInteractable interactable = hitInfo.transform.GetComponent<IInteractable>();
                    if (interactable.IsActivated())
                    {
                        // Only interactables of type RaycastHit react to clicks; other types are
                        // ignored here.
                        switch (interactable.GetInteractionType())
                        {
                            case InteractionType.RaycastHit:
                                interactable.OnSelect(this);
                                break;
                        }
                    }
                }
            }

            if (!_UIMode && _keyboard.f1Key.wasPressedThisFrame)
            {
                var helpView = GameModeBase.Instance.SceneUI.Get<HelpView>();
                if(!helpView.IsOpen)
                {
                    helpView.Open();
                }
            }

            if(!_UIMode)
            {
                // F toggles: with a selection it deselects, and otherwise it selects the trigger
                // target, which is kept only if OnSelect returns true.
                if (_selectedInteractionTarget != null && _keyboard.fKey.wasPressedThisFrame)
                {
                    _selectedInteractionTarget.OnDeselect();
                    _selectedInteractionTarget = null;
                }
                else if (_interactionTarget != null && _keyboard.fKey.wasPressedThisFrame)
                {
                    if (_interactionTarget.OnSelect(this))
                    {
                        _selectedInteractionTarget = _interactionTarget;
                    }
                }
            }

            if (_AltMode)
            {
                if(_keyboard.altKey.wasReleasedThisFrame)
                {
                    ReleaseAltMode();
                }
            }
            else
            {
                // Alt mode cannot start in UI mode or while seated, both of which already confine
                // the cursor.
                if (!_UIMode && !HasSitting() && _keyboard.altKey.wasPressedThisFrame)
                {
                    _AltMode = true;
                    ChangedAltMode?.Invoke(_AltMode);

                    Cursor.lockState = CursorLockMode.Confined;
                }
            }
                        
            // Order matters: the jump reads last frame's Grounded, then grounding is refreshed,
            // then Move applies the new vertical speed.
            DoSocialMotion();
            DoJumpAndGravity();
            CheckGrounded();
            Move();
        }

        private void LateUpdate()
        {
            // Runs after Update, so the camera target follows this frame's movement; skipped while
            // seated.
            if(!HasSitting())
                ProcessCameraLook();
        }

        /// <summary>
        /// Draws the same sphere that CheckGrounded tests, green when grounded and red otherwise.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Color transparentGreen = new Color(0.0f, 1.0f, 0.0f, 0.35f);
            Color transparentRed = new Color(1.0f, 0.0f, 0.0f, 0.35f);

            if (Grounded) Gizmos.color = transparentGreen;
            else Gizmos.color = transparentRed;

            // when selected, draw a gizmo in the position of, and matching radius of, the grounded collider
            Gizmos.DrawSphere(new Vector3(transform.position.x, transform.position.y - GroundedOffset, transform.position.z), GroundedRadius);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Trigger messages reach disabled remote copies too; only the local avatar interacts.
            if (!_photonView.IsMine)
                return;

            // While something is selected, new triggers neither replace nor highlight a target.
            if (_selectedInteractionTarget != null)
                return;

            IInteractable interactable = other.transform.GetComponent<IInteractable>();
            if (interactable != null)
            {
                // Only one target is kept at a time, so the previous one is deactivated before
                // switching.
                if (_interactionTarget != null)
                    _interactionTarget.SetActive(false);

                _interactionTarget = interactable;
                _interactionTarget.SetActive(true);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!_photonView.IsMine)
                return;

            IInteractable interactable = other.transform.GetComponent<IInteractable>();
            if (interactable != null)
            {
                // Leaving a trigger other than the current target changes nothing, so overlapping
                // triggers do not clear each other.
                if (_interactionTarget == interactable)
                {
                    _interactionTarget.SetActive(false);
                    _interactionTarget = null;
                }
            }
        }

        /// <summary>
        /// Alt mode is ended when the application loses focus, instead of waiting for the key
        /// release.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                if(_AltMode) ReleaseAltMode();
            }
        }
    }
}
