// Stand-in for the Unity engine: NavMeshHit, the answer of a NavMesh query.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        private Vector3 _position;
        private Vector3 _normal;
        private float _distance;
        private int _mask;
        /// <summary>
        /// The hit flag is stored, but this stub has no hit property to read it, unlike Unity's
        /// NavMeshHit, which exposes one.
        /// </summary>
        private bool _hit;

        internal NavMeshHit(Vector3 position, Vector3 normal, float distance, int mask, bool hit)
        {
            _position = position;
            _normal = normal;
            _distance = distance;
            _mask = mask;
            _hit = hit;
        }

        public Vector3 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public int mask
        {
            get { return _mask; }
            set { _mask = value; }
        }
    }
}
