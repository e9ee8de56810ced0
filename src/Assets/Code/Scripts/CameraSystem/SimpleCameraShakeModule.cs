/*
 * Shakes a camera each update by turning it off a base rotation by Perlin-noise pitch and yaw of
 * about plus or minus Amplitude degrees. The base is taken on activation and again whenever
 * something else has changed the rotation since the last shake, so the shake rides on top of that.
 * On deactivation the base is restored only if the camera still holds the last shaken rotation.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public class SimpleCameraShakeModule : AbstractCameraModule
    {
        // maximum angle in degrees the camera is turned off its rotation
        public float Amplitude = 0.5f;
        public float Frequency = 1f;

        private float _time;
        private Quaternion _baseRotation;
        private Quaternion _shakenRotation;

        public override void OnActivate(Camera camera, Transform focusTarget, bool blend)
        {
            base.OnActivate(camera, focusTarget, blend);

            _time = 0f;
            if (camera != null)
            {
                _baseRotation = camera.transform.rotation;
                _shakenRotation = _baseRotation;
            }
        }

        public override void OnDeactivate(Camera camera, Transform focusTarget)
        {
            if (camera != null && camera.transform.rotation == _shakenRotation)
            {
                camera.transform.rotation = _baseRotation;
            }

            base.OnDeactivate(camera, focusTarget);
        }

        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
        {
            if (camera == null)
            {
                return;
            }

            // when no module before this one set the rotation, the last shake is still applied
            if (camera.transform.rotation != _shakenRotation)
            {
                _baseRotation = camera.transform.rotation;
            }

            // Frequency scales how fast the noise is walked; pitch and yaw read different noise
            // lines, so they vary differently. A noise of 0.75 with Amplitude 0.5 gives (1.5 - 1)
            // * 0.5 = 0.25 degrees.
            _time += deltaTime * Frequency;
            float pitch = (Mathf.PerlinNoise(_time, 0f) * 2f - 1f) * Amplitude;
            float yaw = (Mathf.PerlinNoise(0f, _time) * 2f - 1f) * Amplitude;

            _shakenRotation = _baseRotation * Quaternion.Euler(pitch, yaw, 0f);
            camera.transform.rotation = _shakenRotation;
        }
    }
}
