/*
 * Showroom module that saves PNG screenshots of the target camera at one to four times its pixel
 * size, from GUI buttons or the F1 to F4 keys. Each capture renders the camera into an offscreen
 * texture, reads it back and writes it under a screenshots folder in the user path. When the
 * camera has a post-processing component, a second image is rendered with that component switched
 * off.
 */
using System;
using System.IO;
using GalsaNia.BlackMirror.Util;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    public class ScreenshoutModule : AbstractShowroomModule
    {
        public ScreenshoutModule(ShowroomBehaviour showroom) : base(showroom)
        {
        }

        public override string Name
        {
            get { return "Screenshot"; }
        }

        public override string Description
        {
            get
            {
                return
                    @"Screenshots can be made in 1x - 4x the current game resoltuion
Screenshots are placed in ""<user documents>/BlackMirror/BlackMirrorScreenshots""";
            }
        }

        public override void LayoutGui()
        {
            if (GUILayout.Button("Screenshot (1x)")) CaptureScreenshot(1); 
            if (GUILayout.Button("Screenshot (2x)")) CaptureScreenshot(2); 
            if (GUILayout.Button("Screenshot (3x)")) CaptureScreenshot(3); 
            if (GUILayout.Button("Screenshot (4x)")) CaptureScreenshot(4); 
        }

        public override void Update()
        {
            base.Update();
            // The else-if chain means at most one capture per frame even if several of these keys
            // go down together.
            if (UnityEngine.Input.GetKeyDown(KeyCode.F1))
                CaptureScreenshot(1);
            else if (UnityEngine.Input.GetKeyDown(KeyCode.F2))
                CaptureScreenshot(2);
            else if (UnityEngine.Input.GetKeyDown(KeyCode.F3))
                CaptureScreenshot(3);
            else if (UnityEngine.Input.GetKeyDown(KeyCode.F4))
                CaptureScreenshot(4);
        }

        private void CaptureScreenshot(int factor)
        {
            // Normal
            CaptureScreenshot(factor, GetFileName("pp"));

            // Alpha
            PostProcessingBehaviour ppb = Showroom.TargetCamera.GetComponent<PostProcessingBehaviour>();
            // Post-processing is off only for the second render and turned back on right after, so
            // the camera is left as it was.
            if (ppb != null)
            {
                ppb.enabled = false;
                CaptureScreenshot(factor, GetFileName("alpha"));
                ppb.enabled = true;
            }
        }

        private void CaptureScreenshot(int factor, string filename)
        {
            Camera cam = Showroom.TargetCamera;
            // Size scales with factor, e.g. a 1920x1080 camera at factor 2 renders 3840x2160; 32
            // is the depth buffer bit count.
            RenderTexture renderTexture = new RenderTexture(cam.pixelWidth * factor, cam.pixelHeight * factor, 32);
            cam.targetTexture = renderTexture;
            cam.Render();
            // Return the camera to on-screen rendering once the offscreen frame is drawn.
            cam.targetTexture = null;

            Texture2D screenShot = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active render texture, so it is set just before reading
            // and cleared afterwards.
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            screenShot.Apply();
            RenderTexture.active = null;

            byte[] bytes = screenShot.EncodeToPNG();
            File.WriteAllBytes(filename, bytes);
            // Both textures are created for each capture and destroyed once the file is written.
            UnityEngine.Object.Destroy(renderTexture);
            UnityEngine.Object.Destroy(screenShot);
        }

        private static string GetFileName(string postfix)
        {
            string path = PathUtil.Combine(PathUtil.GetUserPath(), "BlackMirrorScreenshots");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The name is the local time to the second plus the postfix, so two captures in the
            // same second with the same postfix get the same path.
            return Path.Combine(path, DateTime.Now.ToString("yyyy-MM-dd HHmmss") + "_" + postfix + ".png");
        }
    }
}
