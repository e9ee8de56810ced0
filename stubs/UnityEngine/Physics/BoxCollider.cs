// Stand-in for the Unity engine: BoxCollider, a box whose world bounds follow the transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private Vector3 _size = Vector3.one;

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Bounds WorldBounds()
        {
            return TransformBox(_center, _size);
        }
    }
}
