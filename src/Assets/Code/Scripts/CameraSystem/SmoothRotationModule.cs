/*
 * Smooths the camera rotation: OnActivate seeds a kept rotation from the camera, and each update
 * slerps it toward the camera's current rotation and writes it back.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public class SmoothRotationModule : AbstractCameraModule
    {
        // how fast the camera follows the rotation set by the modules before this one (per second)
        public float RotationSpeed = 5f;

        private Quaternion _smoothedRotation;

        public override void OnActivate(Camera camera, Transform focusTarget, bool blend)
        {
            base.OnActivate(camera, focusTarget, blend);

            if (camera != null)
            {
                _smoothedRotation = camera.transform.rotation;
            }
        }

        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
        {
            if (camera == null)
            {
                return;
            }

            // The exponential form keeps smoothing frame-rate independent: at RotationSpeed 5 and
            // deltaTime 0.1, t is about 0.39, the same total as two 0.05 steps of about 0.22 each.
            float t = 1f - Mathf.Exp(-RotationSpeed * deltaTime);
            _smoothedRotation = Quaternion.Slerp(_smoothedRotation, camera.transform.rotation, t);
            camera.transform.rotation = _smoothedRotation;
        }
    }
}
