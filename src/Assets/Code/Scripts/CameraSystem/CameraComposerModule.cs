/*
 * Turns a camera each update so a focus target stays within soft and hard screen edges. The linked
 * shot module's current shot may first overwrite the settings, and its offset moves the target
 * point. GetCorrection projects the target into the view, finds a crossed edge and returns a turn
 * in degrees: past a hard edge at once back to it, past a soft edge only a share set by
 * SoftEdgeSpeed and frame time. Horizontal turns use a world axis, applied before the rotation;
 * vertical turns use a local axis, applied after it.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public class CameraComposerModule : AbstractCameraModule
    {
        public CameraComposerSettings Settings = new CameraComposerSettings();

        public BaseCameraShotModule CameraShotModule;

        // how fast the camera turns back inside the soft edges (per second)
        public float SoftEdgeSpeed = 2f;

        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
        {
            if (camera == null || focusTarget == null)
            {
                return;
            }

            if (CameraShotModule != null && CameraShotModule.CurrentShot != null && CameraShotModule.CurrentShot.ComposerSettings != null)
            {
                CameraComposerSettings.ApplyToCameraComposerModule(this, CameraShotModule.CurrentShot.ComposerSettings);
            }

            Vector3 target = focusTarget.position;
            if (CameraShotModule != null)
            {
                target += focusTarget.rotation * CameraShotModule.FocusTargetOffset;
            }

            // Frame-rate independent easing: the share of the remaining soft-edge angle corrected
            // this frame; SoftEdgeSpeed 2 and deltaTime 0.5 give 1 - e^-1 ≈ 0.63.
            float softFactor = 1f - Mathf.Exp(-SoftEdgeSpeed * deltaTime);
            float tanHalfVertical = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = camera.aspect > 0f ? camera.aspect : 16f / 9f;

            if (Settings.AnyHorizontalBoundarySet())
            {
                // The horizontal half-angle tangent is the vertical one scaled by the aspect
                // ratio.
                float delta = GetCorrection(camera, target, true, tanHalfVertical * aspect, softFactor);
                if (delta != 0f)
                {
                    // turning around a world axis keeps the horizon level
                    camera.transform.rotation = Quaternion.AngleAxis(delta, Settings.HorizontalRotationAxis) * camera.transform.rotation;
                }
            }

            if (Settings.AnyVerticalBoundarySet())
            {
                float delta = GetCorrection(camera, target, false, tanHalfVertical, softFactor);
                if (delta != 0f)
                {
                    camera.transform.rotation = camera.transform.rotation * Quaternion.AngleAxis(delta, Settings.VerticalRotationAxis);
                }
            }
        }

        // Returns the angle (degrees) by which the camera has to turn so the target gets back inside the edges.
        private float GetCorrection(Camera camera, Vector3 target, bool horizontal, float tanHalfFov, float softFactor)
        {
            // Target in camera space; at or behind the camera plane (z ≤ 0) it has no screen
            // position, so no turn is made.
            Vector3 local = Quaternion.Inverse(camera.transform.rotation) * (target - camera.transform.position);
            if (local.z <= 0f || tanHalfFov <= 0f)
            {
                return 0f;
            }

            float offset = horizontal ? local.x : local.y;
            // Viewport coordinate with 0.5 at the centre and 0 or 1 at the frustum edges; offset
            // 1, z 2, tanHalfFov 0.5 give 0.5 + 0.5 * 0.5 / 0.5 = 1, the right edge.
            float screenPoint = 0.5f + 0.5f * (offset / local.z) / tanHalfFov;
            float angle = Mathf.Atan2(offset, local.z) * Mathf.Rad2Deg;

            var viewportPoint = horizontal ? new Vector3(screenPoint, 0.5f, local.z) : new Vector3(0.5f, screenPoint, local.z);
            var positiveSide = horizontal ? CameraComposerSettings.Side.RIGHT : CameraComposerSettings.Side.TOP;
            var negativeSide = horizontal ? CameraComposerSettings.Side.LEFT : CameraComposerSettings.Side.BOTTOM;

            foreach (var side in new[] { positiveSide, negativeSide })
            {
                // The positive side is tried first; a side the target is inside of on both edges
                // is skipped, and the first side yielding a correction returns it.
                if (!Settings.Outside(viewportPoint, side, false) && !Settings.Outside(viewportPoint, side, true))
                {
                    continue;
                }

                float softDelta = angle - EdgeAngle(Settings.GetSoftEdgeValue(side), tanHalfFov);
                if (Settings.BoundarySet(side, true) && Settings.Outside(viewportPoint, side, true))
                {
                    float hardDelta = angle - EdgeAngle(Settings.GetHardEdgeValue(side), tanHalfFov);
                    if (!Settings.BoundarySet(side, false))
                    {
                        return hardDelta;
                    }
                    // Turns fully to the hard edge plus a softFactor share of the rest toward the
                    // soft edge; hardDelta 2, softDelta 5, softFactor 0.5 give 3.5 degrees.
                    return hardDelta + (softDelta - hardDelta) * softFactor;
                }
                if (Settings.BoundarySet(side, false))
                {
                    return softDelta * softFactor;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Inverse of the viewport mapping above: edge value 0.5 gives 0 degrees and 1 gives the
        /// half field of view.
        /// </summary>
        private static float EdgeAngle(float edgeValue, float tanHalfFov)
        {
            return Mathf.Atan((2f * edgeValue - 1f) * tanHalfFov) * Mathf.Rad2Deg;
        }
    }
}
