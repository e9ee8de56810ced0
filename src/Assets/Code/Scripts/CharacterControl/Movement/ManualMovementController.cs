/*
 * Turns stick or keyboard input into camera-relative movement for the actor and hands the result
 * to the base controller every frame. The constructor takes the current camera and subscribes to
 * camera director changes. When the camera switches while the player is still pushing input, the
 * movement axes are blended from the previous camera rotation to the new one over a few seconds,
 * so a held direction does not snap. UpdateState advances that blend timer, then calls
 * CalculateLocalTarget, which reads the axes, ramps a keyboard speed cap and builds the
 * MovementValues passed to base.UpdateState.
 */
using System;
using System.Linq;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public class ManualMovementController : BaseMovementController, IMovementController
    {
        /// <summary>
        /// The message bus is resolved once in the constructor; the finalizer uses it to remove the
        /// camera subscription.
        /// </summary>
        private IMessageBus _bus;
        private IIngameInputManager _ingameInput;
        private IInputManager _inputManager;

        private Camera _currentCamera;
        /// <summary>
        /// Token returned by Subscribe; the finalizer needs it to unsubscribe.
        /// </summary>
        private Guid OnCameraDirectorChangedGuid;

        /// <summary>
        /// Rotation of the camera before the last director change; it is the start of the blend in
        /// the ground-plane axis properties.
        /// </summary>
        private Quaternion? _lastCameraRotation = null;
        /// <summary>
        /// Blend length in seconds; the blend runs while _cameraAdaptionValue is below this.
        /// </summary>
        private float _cameraAdaptionTime = 3.5f;
        /// <summary>
        /// Elapsed blend time. Setting it equal to _cameraAdaptionTime ends the blend at once, and
        /// setting it to 0 restarts it.
        /// </summary>
        private float _cameraAdaptionValue;

        /// <summary>
        /// Multiplying by this with Vector3.Scale zeroes Y, which flattens camera axes onto the XZ
        /// plane before they are normalized.
        /// </summary>
        private readonly Vector3 _groundPlaneVector = new Vector3(1, 0, 1);

        const bool predictionEnabled = true;
        const float SPEED_MOVE_SLOWLY = 0.5f;

        const float KEYBOARD_TIME_UNTIL_MAX_SPEED = 1f; // in s
        /// <summary>
        /// Speed cap that grows while input is held and drops to 0 on release; it applies only to
        /// keyboard input.
        /// </summary>
        private float _maxSpeedDueToInputTime = 0f;

        /// <summary>
        /// Last non-zero input direction in world space, kept so the actor keeps facing it after
        /// the input is released.
        /// </summary>
        private Vector3 _targetWorldDirection;
        private float _lastMaxSpeed;

        public ManualMovementController(Transform actor)
            : base(actor, true, true, 2.5f, 1.0f)
        {
            _ingameInput = ServiceLocator.Instance.GetService<IIngameInputManager>();
            _inputManager = ServiceLocator.Instance.GetService<IInputManager>();

            _bus = ServiceLocator.GetService<IMessageBus>();

            var director = ServiceLocator.GetService<ICameraManager>().CurrentDirector;

            if (director != null)
                _currentCamera = director.Camera;

            OnCameraDirectorChangedGuid = this._bus.Subscribe<CurrentCameraDirectorChangingMessage>(OnCameraDirectorChanging);
        }

        /// <summary>
        /// True while either movement axis is non-zero, which makes this controller ask for
        /// control.
        /// </summary>
        public bool Requested
        {
            get
            {
                return _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharHorizontal) != 0
                || _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharVertical) != 0;
            }
        }

        protected override float _brakeFactor { get { return 1.5f; } }
        protected override float _accelerateFactor { get { return 3f; } }

        /// <summary>
        /// Combines the base limit with the slow-walk cap of 0.5 and, for keyboard input, the time
        /// ramp; the smallest of these wins.
        /// </summary>
        public override float MaxSpeedLimitation
        {
            get
            {
                float maxSpeed = base.MaxSpeedLimitation;
                if (_ingameInput.CharacterMovement.IsActionActive(InputAction.MoveSlowly))
                {
                    maxSpeed = Mathf.Min(maxSpeed, SPEED_MOVE_SLOWLY);
                }
                // if input was triggered by keyboard: approach maxSpeedInstant smoothly and calculate
                // maximum of this as overall max speed
                if (_inputManager.InputType == PlayerInputType.Keyboard)
                {
                    maxSpeed = Mathf.Min(maxSpeed, _maxSpeedDueToInputTime);
                }
                return maxSpeed;
            }
            set
            {
                base.MaxSpeedLimitation = value;
            }
        }

        /// <summary>
        /// The camera-change subscription is removed only when the finalizer runs.
        /// </summary>
        ~ManualMovementController()
        {
            this._bus.Unsubscribe<CurrentCameraDirectorChangingMessage>(OnCameraDirectorChangedGuid);
        }

        private bool NoInput()
        {
            return _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharHorizontal) == 0 &&
                   _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharVertical) == 0;
        }

        /// <summary>
        /// With no input, the blend completes at once, so the new camera takes effect immediately.
        /// With input held, the timer restarts at 0 and the axes turn from e.LastCameraRotation
        /// toward the new camera. A null director clears the camera, and CalculateLocalTarget then
        /// returns zero movement.
        /// </summary>
        public void OnCameraDirectorChanging(CurrentCameraDirectorChangingMessage e)
        {
            if (NoInput())
                InstantCameraAdaption();
            else
                _cameraAdaptionValue = 0f;

            _lastCameraRotation = e.LastCameraRotation;
            if (e.NewDirector == null)
            {
                _currentCamera = null;
            }
            else
            {
                _currentCamera = e.NewDirector.Camera;
            }
        }

        private void InstantCameraAdaption()
        {
            _cameraAdaptionValue = _cameraAdaptionTime;
        }

        /// <summary>
        /// Without a camera, it returns a zeroed result. Otherwise the move vector is the axes
        /// applied to the blended camera forward and right, converted to actor-local space,
        /// flattened and scaled by CharForwardSpeed. The facing direction is (0,0,1) while
        /// MoveSideways is active, and obstacle avoidance is skipped in that case.
        /// </summary>
        protected override MovementValues CalculateLocalTarget(float deltaTime)
        {
            if (_currentCamera == null)
            {
                // no camera: nullify movement
                return new MovementValues(true, false, false, new Vector3(), new Vector3(), true);
            }

            if (NoInput())
            {
                // If there is no input on stick and camera rotates: instant update of the previous one with immediate effect
                InstantCameraAdaption();
            }

            // add direction based on the input to get the direction
            var xAxis = _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharHorizontal);
            var zAxis = _ingameInput.CharacterMovement.GetAxis(InputAxis.MoveCharVertical);
            if (xAxis == 0 && zAxis == 0)
            {
                _maxSpeedDueToInputTime = 0f;
            }
            else
            {
                // Ramps toward the input magnitude at 1 unit per second. For example, holding one
                // key with a 0.016 s step reaches a cap of 0.5 after about 0.5 s, and two diagonal
                // keys aim for sqrt(2).
                _maxSpeedDueToInputTime = Mathf.MoveTowards(
                    _maxSpeedDueToInputTime, Mathf.Sqrt(xAxis * xAxis + zAxis * zAxis), deltaTime / KEYBOARD_TIME_UNTIL_MAX_SPEED);
            }

            // Where we want to go, relative to the actor
            var currentTargetWorldDirection = zAxis * _camForwardOnGroundPlane + xAxis * _camRightOnGroundPlane;
            // Only update target direction it player is actually pushing a key/pad; otherwise, keep current target direction
            if (xAxis != 0 || zAxis != 0)
            {
                _targetWorldDirection = currentTargetWorldDirection;
            }
            var target = _actor.InverseTransformDirection(currentTargetWorldDirection);
            target.y = 0;

            // The local named forward is true while the MoveSideways action is held.
            var forward = _ingameInput.CharacterMovement.IsActionActive(InputAction.MoveSideways);

            Vector3 direction;
            if (forward)
            {
                direction = new Vector3(0, 0, 1);
            }
            else
            {
                // if player is not pushing stick, keep current direction
                if (xAxis == 0 && zAxis == 0 && (_targetWorldDirection.magnitude > 0))
                {
                    direction = _actor.InverseTransformDirection(_targetWorldDirection);
                    direction.y = 0;
                }
                else
                {
                    direction = target;
                }

                if (predictionEnabled)
                    direction = direction.normalized;
            }

            target = CharForwardSpeed * target;

            var result = new MovementValues(forward, true, true, target, direction, !forward);
            if (!forward)
            {
                AvoidObstacles(result, 45);
            }

            return result;
        }

        /// <summary>
        /// Returns true, meaning nothing to do, when the actor is gone or time is paused. Otherwise
        /// it advances the blend timer and applies the move, returning false.
        /// </summary>
        public bool UpdateState(CharacterVisualState state, float deltaTime)
        {
            GizmoUtil.Clear();
            if (_actor == null || Time.timeScale == 0)
                return true;

            // The timer may overshoot the limit by one step, and the axis properties then stop
            // blending.
            if (_cameraAdaptionValue < _cameraAdaptionTime)
                _cameraAdaptionValue += deltaTime;

            state.Status = CharacterVisualStatusEffect.None;

            var result = CalculateLocalTarget(deltaTime);

            base.UpdateState(state, result, deltaTime);

            return false;
        }

        /// <summary>
        /// Rotates oldVector toward newVector by fraction t of the angle between them. The
        /// magnitude limit float.MaxValue leaves the length unconstrained.
        /// </summary>
        private Vector3 LerpByAngle(Vector3 oldVector, Vector3 newVector, float t, float maxMagnitudeDelta)
        {
            return Vector3.RotateTowards(oldVector, newVector, t * Vector3.Angle(oldVector, newVector) * Mathf.Deg2Rad,maxMagnitudeDelta);
        }

        /// <summary>
        /// Camera forward flattened to the ground. During a blend it is turned from the old forward
        /// by elapsed/total of the angle; a 90° change at 1.75 s of 3.5 s gives 45°.
        /// </summary>
        private Vector3 _camForwardOnGroundPlane
        {
            get
            {
                var currentNormalizedForward = Vector3.Scale(_currentCamera.transform.forward, _groundPlaneVector).normalized;
                if (_cameraAdaptionValue < _cameraAdaptionTime && _lastCameraRotation.HasValue)
                {
                    var lastNormalizedForward = Vector3.Scale((_lastCameraRotation.Value) * Vector3.forward, _groundPlaneVector).normalized;
                    return LerpByAngle(lastNormalizedForward, currentNormalizedForward, _cameraAdaptionValue / _cameraAdaptionTime, float.MaxValue);
                }
                return currentNormalizedForward;
            }
        }

        /// <summary>
        /// Same blend as the forward axis, applied to the camera's right vector.
        /// </summary>
        private Vector3 _camRightOnGroundPlane
        {
            get
            {
                var currentNormalizedRight = Vector3.Scale(_currentCamera.transform.right, _groundPlaneVector).normalized;
                if (_cameraAdaptionValue < _cameraAdaptionTime && _lastCameraRotation.HasValue)
                {
                    var lastNormalizedRight = Vector3.Scale((_lastCameraRotation.Value) * Vector3.right, _groundPlaneVector).normalized;
                    return LerpByAngle(lastNormalizedRight, currentNormalizedRight, _cameraAdaptionValue / _cameraAdaptionTime, float.MaxValue);
                }
                return currentNormalizedRight;
            }
        }

        /// <summary>
        /// Ends the blend, drops the keyboard ramp and forgets the held direction, so the next
        /// input starts fresh.
        /// </summary>
        public void Abort()
        {
            GizmoUtil.Clear();
            InstantCameraAdaption();
            _maxSpeedDueToInputTime = 0f;
            _targetWorldDirection = Vector3.zero;
        }
    }
}
