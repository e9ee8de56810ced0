// Stand-in for the Unity engine: Canvas and RenderMode; a root screen-space canvas covers the screen.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Unity's Canvas exposes this as the settable planeDistance, default 100; here it is
        /// fixed.
        /// </summary>
        private const float PlaneDistance = 100f;

        private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        private Camera _worldCamera;

        public RenderMode renderMode
        {
            get { return _renderMode; }
            set { _renderMode = value; }
        }

        public Camera worldCamera
        {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }

        private bool IsRootCanvas
        {
            get
            {
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                {
                    var canvas = parent.GetComponent<Canvas>();
                    if (canvas != null && canvas.enabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // The engine drives a root screen-space canvas's rectangle every frame: the size of the screen, in front of its camera.
        internal override void EngineUpdate()
        {
            var rectTransform = transform as RectTransform;
            if (rectTransform == null || _renderMode == RenderMode.WorldSpace || !IsRootCanvas)
            {
                return;
            }
            var camera = _renderMode == RenderMode.ScreenSpaceCamera ? _worldCamera : null;
            if (camera == null)
            {
                Drive(rectTransform, new Vector2(Screen.width, Screen.height), new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), Quaternion.identity, 1f);
                return;
            }
            var size = new Vector2(camera.pixelWidth, camera.pixelHeight);
            // The height always comes from the field of view here; for an orthographic camera
            // Unity sizes the canvas from the orthographic size instead.
            var worldHeight = 2f * PlaneDistance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var scale = size.y > 0f ? worldHeight / size.y : 1f;
            var cameraTransform = camera.transform;
            Drive(rectTransform, size, cameraTransform.position + cameraTransform.forward * PlaneDistance, cameraTransform.rotation, scale);
        }

        private static void Drive(RectTransform rectTransform, Vector2 size, Vector3 position, Quaternion rotation, float scale)
        {
            if (rectTransform.anchorMin != Vector2.zero || rectTransform.anchorMax != Vector2.zero)
            {
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.zero;
            }
            if (rectTransform.pivot != new Vector2(0.5f, 0.5f))
            {
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
            }
            if (rectTransform.sizeDelta != size)
            {
                rectTransform.sizeDelta = size;
            }
            if (rectTransform.position != position)
            {
                rectTransform.position = position;
            }
            if (rectTransform.rotation != rotation)
            {
                rectTransform.rotation = rotation;
            }
            if (rectTransform.localScale != Vector3.one * scale)
            {
                rectTransform.localScale = Vector3.one * scale;
            }
        }
    }
}
