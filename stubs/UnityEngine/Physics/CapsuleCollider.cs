// Stand-in for the Unity engine: CapsuleCollider, a capsule whose world bounds follow the transform.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private float _radius = 0.5f;
        private float _height = 2f;
        private int _direction = 1;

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

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        // 0, 1 and 2 for the local X, Y and Z axis.
        public int direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        internal override Bounds WorldBounds()
        {
            var scale = Abs(transform.lossyScale);
            var worldRadius = _radius * Math.Max(scale[(_direction + 1) % 3], scale[(_direction + 2) % 3]);
            var halfSegment = Math.Max(_height * scale[_direction] * 0.5f - worldRadius, 0f);
            var axis = Vector3.zero;
            axis[_direction] = 1f;
            var worldCenter = transform.TransformPoint(_center);
            var offset = transform.rotation * axis * halfSegment;
            var box = new Bounds(worldCenter, Abs(offset) * 2f);
            box.Expand(2f * worldRadius);
            return box;
        }
    }
}
