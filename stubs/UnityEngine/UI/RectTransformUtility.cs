// Stand-in for the Unity engine: RectTransformUtility, converts screen points into a RectTransform's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                localPoint = rect.InverseTransformPoint(worldPoint);
                return true;
            }
            return false;
        }

        private static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float distance;
            if (!plane.Raycast(ray, out distance))
            {
                return false;
            }
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        // Without a camera (a screen space overlay canvas) a screen point is a world point.
        private static Ray ScreenPointToRay(Camera cam, Vector2 screenPosition)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPosition);
            }
            Vector3 position = screenPosition;
            position.z -= 100f;
            return new Ray(position, Vector3.forward);
        }
    }
}
