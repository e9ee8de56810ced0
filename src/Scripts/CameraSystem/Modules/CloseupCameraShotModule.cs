/*
 * Lets input steer a close-up shot's focus offset instead of deriving it from the focus target. On
 * activation the offset is reset to StartX and StartY. Each update adds the input axis values
 * scaled by speed and delta time and clamps each coordinate to 0..1 before the
 * AdvancedCameraShotModule base update runs with it.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
    using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
    using UnityEngine;

    public class CloseupCameraShotModule : AdvancedCameraShotModule
    {
        /// <summary>
        /// Fetched in Start and read by UpdateCameraModule, so updates depend on Start having run.
        /// </summary>
        private IIngameInputManager _inputManager;

        public float SpeedX = 1.0f;
        public float SpeedY = 1.0f;

        public float StartX = 0.5f;
        public float StartY = 0.5f;

        private void Start()
        {
            _inputManager = GalsaNia.GameCoreLib.ServiceLocator.GetService<IIngameInputManager>();
        }

        public override void OnActivate(Camera camera, Transform focusTarget, bool blend)
        {      
            // Reset before base.OnActivate so the base activation sees the start values; z stays
            // zero.
            _focusTargetPositionWithOffset = new Vector3(this.StartX, this.StartY, 0.0f);

            base.OnActivate(camera, focusTarget, blend);
        }

        public override void OnDeactivate(Camera camera, Transform focusTarget)
        {
            base.OnDeactivate(camera,focusTarget);
        }

        /// <summary>
        /// Empty override, so this module never refreshes the offset from focusTarget; only
        /// OnActivate and UpdateCameraModule change it.
        /// </summary>
        protected override void UpdateFocusTargetPositionWithOffset(Transform focusTarget)
        {
           
        }

        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
        {
            float horizontal = 
                _inputManager.CloseupCameraMovement.GetAxis(InputAxis.MoveCloseupCameraHorizontal);

            float vertical =
                _inputManager.CloseupCameraMovement.GetAxis(InputAxis.MoveCloseupCameraVertical);
            
            if(horizontal != 0.0f)
            {
                // For example, SpeedX 1, axis 1 and delta time 0.5 move x from 0.5 to 1.0, and
                // further input keeps it clamped at 1.
                _focusTargetPositionWithOffset.x += deltaTime * SpeedX * horizontal;
                _focusTargetPositionWithOffset.x = Mathf.Clamp01(_focusTargetPositionWithOffset.x);
            }

            if(vertical != 0.0f)
            {
                _focusTargetPositionWithOffset.y += deltaTime * SpeedY * vertical;
                _focusTargetPositionWithOffset.y = Mathf.Clamp01(_focusTargetPositionWithOffset.y);
            }
            base.UpdateCameraModule(deltaTime, camera, focusTarget);
        }
    }
}
