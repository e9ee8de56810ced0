// Stand-in for the Unity engine: Camera and CameraClearFlags, a perspective camera that renders nothing but converts between world, viewport and screen points.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        private float _fieldOfView = 60f;
        private float _nearClipPlane = 0.3f;
        private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        private CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
        private Color _backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        private int _cullingMask = -1;
        private RenderTexture _targetTexture;

        public static Camera main
        {
            get
            {
                return PlayerLoop.FindObjects(typeof(Camera), false)
                    .Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
            }
        }

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return _nearClipPlane; }
            set { _nearClipPlane = value; }
        }

        public float aspect
        {
            // Unlike Unity, where a script can set aspect, here it is always derived from
            // pixelRect as width over height, and it is 0 when that height is 0.
            get
            {
                var pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 0f;
            }
        }

        // The normalized rectangle of the screen (or target texture) the camera draws to.
        public Rect rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float width = _targetTexture != null ? _targetTexture.width : Screen.width;
                float height = _targetTexture != null ? _targetTexture.height : Screen.height;
                var xMin = Mathf.Clamp01(_rect.xMin);
                var yMin = Mathf.Clamp01(_rect.yMin);
                var xMax = Mathf.Clamp01(_rect.xMax);
                var yMax = Mathf.Clamp01(_rect.yMax);
                return new Rect(xMin * width, yMin * height, Mathf.Max(0f, xMax - xMin) * width, Mathf.Max(0f, yMax - yMin) * height);
            }
        }

        public int pixelWidth
        {
            get { return (int)Math.Round(pixelRect.width); }
        }

        public int pixelHeight
        {
            get { return (int)Math.Round(pixelRect.height); }
        }

        public CameraClearFlags clearFlags
        {
            get { return _clearFlags; }
            set { _clearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public int cullingMask
        {
            get { return _cullingMask; }
            set { _cullingMask = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        // Nothing is rendered here.
        public void Render()
        {
        }

        // Viewport x and y run from 0 to 1 over the camera's rectangle; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var halfHeight = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            var halfWidth = halfHeight * aspect;
            var x = (local.x / (local.z * halfWidth) + 1f) * 0.5f;
            var y = (local.y / (local.z * halfHeight) + 1f) * 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var halfHeight = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            var halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, 1f);
            var rotation = transform.rotation;
            var origin = transform.position + rotation * (local * _nearClipPlane);
            return new Ray(origin, (rotation * local).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var pixels = pixelRect;
            var viewport = new Vector3(
                pixels.width > 0f ? (position.x - pixels.x) / pixels.width : 0f,
                pixels.height > 0f ? (position.y - pixels.y) / pixels.height : 0f,
                position.z);
            return ViewportPointToRay(viewport);
        }
    }
}
