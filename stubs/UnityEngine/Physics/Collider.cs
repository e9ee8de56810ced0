// Stand-in for the Unity engine: Collider, a shape whose world bounds the physics queries and triggers read.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>
        /// Nothing here sets this, so a collider stays enabled; Unity's Collider.enabled can be
        /// switched off.
        /// </summary>
        private bool _enabled = true;

        public bool isTrigger { get; set; }

        internal bool IsLive
        {
            get { return !_destroyed && _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // Where a ray with a normalized direction enters the shape; a ray starting inside it misses, as in Unity.
        internal virtual bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            // Rays hit the axis-aligned world bounds, so a turned box is hit on its enclosing box
            // rather than on its own faces as in Unity.
            return IntersectBox(WorldBounds(), origin, direction, out distance, out normal);
        }

        // The world box around a local box, turned and scaled by the transform.
        internal Bounds TransformBox(Vector3 center, Vector3 size)
        {
            var rotation = transform.rotation;
            var scale = Vector3.Scale(transform.lossyScale, size * 0.5f);
            var extents = Abs(rotation * new Vector3(scale.x, 0f, 0f))
                + Abs(rotation * new Vector3(0f, scale.y, 0f))
                + Abs(rotation * new Vector3(0f, 0f, scale.z));
            return new Bounds(transform.TransformPoint(center), extents * 2f);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        internal static bool IntersectBox(Bounds box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            var min = box.min;
            var max = box.max;
            var near = float.NegativeInfinity;
            var far = float.PositiveInfinity;
            var axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                if (direction[i] == 0f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                var t0 = (min[i] - origin[i]) / direction[i];
                var t1 = (max[i] - origin[i]) / direction[i];
                if (t0 > t1)
                {
                    var swap = t0;
                    t0 = t1;
                    t1 = swap;
                }
                if (t0 > near)
                {
                    near = t0;
                    axis = i;
                }
                far = Math.Min(far, t1);
                if (near > far)
                {
                    return false;
                }
            }
            if (axis < 0 || near < 0f)
            {
                return false;
            }
            distance = near;
            normal[axis] = direction[axis] > 0f ? -1f : 1f;
            return true;
        }
    }
}
