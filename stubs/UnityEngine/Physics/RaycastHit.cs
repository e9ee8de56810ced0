// Stand-in for the Unity engine: RaycastHit, where a physics ray met a collider.
namespace UnityEngine
{
    /// <summary>
    /// Keeps a normal that, unlike Unity's RaycastHit, no normal property exposes.
    /// </summary>
    public struct RaycastHit
    {
        private Vector3 _point;
        private Vector3 _normal;
        private float _distance;
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            _point = point;
            _normal = normal;
            _distance = distance;
        }

        public Vector3 point
        {
            get { return _point; }
            set { _point = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public Collider collider
        {
            get { return _collider; }
        }
    }
}
