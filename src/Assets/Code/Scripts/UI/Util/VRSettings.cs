/*
 * Holds a normal and a VR set of camera settings for one camera and applies one of them when
 * VRManager switches modes. Each switch writes the render target texture, clear flags and
 * background color.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    public class VRSettings : MonoBehaviour
    {
        public Camera Camera;
        public VRCameraSettings NormalCameraSettings;
        public VRCameraSettings VRCameraSettings;


        public void SetVREnabled(bool enabled)
        {
            if (enabled)
            {
                ApplyVRCameraSettings(Camera, VRCameraSettings);
            }
            else
            {
                ApplyVRCameraSettings(Camera, NormalCameraSettings);
            }
        }

        private static void ApplyVRCameraSettings(Camera camera, VRCameraSettings settings)
        {
            // A null RenderTexture in the settings makes the camera render to the screen.
            camera.targetTexture = settings.RenderTexture;
            camera.clearFlags = settings.ClearFlags;
            camera.backgroundColor = settings.BackgroundColor;
        }
    }
}
