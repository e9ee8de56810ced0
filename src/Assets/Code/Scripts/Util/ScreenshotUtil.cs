/*
 * Renders the active camera into an offscreen texture and returns the result as PNG bytes, or
 * returns a black image when no camera exists, and turns such bytes back into textures. Every
 * temporary texture made during capture is destroyed before returning, so callers only hold byte
 * arrays or the texture from CreateTexture.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using GalsaNia.GameCoreLib;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public static class ScreenshotUtil
    {
        /// <summary>
        /// Takes a screenshot from the main camera.
        /// </summary>
        /// <param name="size">The size of the image. 1 is full scale, 2 is double and so on.</param>

        public static byte[] CaptureScreenshot(float size = 1f)
        {
            // Prefers the current director's camera and falls back to Camera.main.
            CameraDirector director = ServiceLocator.GetService<ICameraManager>().CurrentDirector;
            Camera camera = (director == null) ? null : director.Camera;
            if (camera == null)
                camera = Camera.main;

            if (camera == null)
            {
                // Sized from the screen times size, e.g. 1920x1080 at 0.5 gives 960x540.
                var blackTexture = CreateBlackImage((int)(size * Screen.width), (int)(size * Screen.height));
                byte[] data = blackTexture.EncodeToPNG();
                Object.Destroy(blackTexture);
                return data;
            }


            // Scaled from the camera's pixel size, with a 32-bit depth buffer.
            RenderTexture renderTexture = new RenderTexture((int)(camera.pixelWidth * size), (int)(camera.pixelHeight * size), 32);
            camera.targetTexture = renderTexture;

            PostProcessingBehaviour ppb = camera.GetComponent<PostProcessingBehaviour>();

            bool motionblur_enabled = false;
            if (ppb != null)
            {
                motionblur_enabled = ppb.profile.motionBlur.enabled;
                // Motion blur is switched off for this single render, and the saved setting is
                // restored right after.
                ppb.profile.motionBlur.enabled = false;
            }

            camera.Render();

            if (ppb != null)
            {
                ppb.profile.motionBlur.enabled = motionblur_enabled;
            }
            // Clearing the target makes the camera draw to the screen again.
            camera.targetTexture = null;

            Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
            // ReadPixels copies from RenderTexture.active, so the render texture is made active
            // only for the read.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0f, 0f, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = null;

            byte[] data1 = texture.EncodeToPNG();
            // Both temporary textures are released once the PNG bytes exist.
            Object.Destroy(renderTexture);
            Object.Destroy(texture);
            return data1;
        }

        private static Texture2D CreateBlackImage(int width, int height)
        {
            // The caller owns the result and must destroy it, as the fallback path above does.
            Texture2D retImage = new Texture2D(width, height, TextureFormat.ARGB32, false);
            Color[] pixels = retImage.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Color.black;
            retImage.SetPixels(pixels);
            retImage.Apply();
            return retImage;
        }

        public static Texture2D CreateTexture(byte[] data, string name)
        {
            // The 2x2 size is replaced by the image's own size on load; passing true marks the
            // texture non-readable after upload.
            var texture = new Texture2D(2, 2);
            texture.name = name;
            texture.LoadImage(data, true);
            return texture;
        }
    }
}
