// Stand-in for the Unity engine: SphereCollider, a sphere hit by rays exactly, its radius scaled by the largest axis.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private float _radius = 0.5f;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        private float WorldRadius
        {
            get
            {
                var scale = Abs(transform.lossyScale);
                return _radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
            }
        }

        internal override Bounds WorldBounds()
        {
            var diameter = 2f * WorldRadius;
            return new Bounds(transform.TransformPoint(_center), new Vector3(diameter, diameter, diameter));
        }

        internal override bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            var worldCenter = transform.TransformPoint(_center);
            var worldRadius = WorldRadius;
            var toOrigin = origin - worldCenter;
            var b = Vector3.Dot(toOrigin, direction);
            var c = toOrigin.sqrMagnitude - worldRadius * worldRadius;
            var discriminant = b * b - c;
            distance = 0f;
            normal = Vector3.zero;
            if (c < 0f || discriminant < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(discriminant);
            if (distance < 0f)
            {
                return false;
            }
            normal = (origin + direction * distance - worldCenter).normalized;
            return true;
        }
    }
}
