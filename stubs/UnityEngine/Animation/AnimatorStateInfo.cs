// Stand-in for the Unity engine: AnimatorStateInfo, what an Animator tells about the state of a layer.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private int _fullPathHash;
        private int _shortNameHash;
        private float _normalizedTime;
        private float _length;
        private float _speed;
        private float _speedMultiplier;
        private bool _loop;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, bool loop = false)
        {
            _fullPathHash = fullPathHash;
            _shortNameHash = shortNameHash;
            _normalizedTime = normalizedTime;
            _length = length;
            // speed and speedMultiplier are fixed at 1 here, whereas Unity reports the state's own
            // speed and its multiplier parameter.
            _speed = 1f;
            _speedMultiplier = 1f;
            _loop = loop;
        }

        public int fullPathHash
        {
            get { return _fullPathHash; }
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        public float length
        {
            get { return _length; }
        }

        public bool loop
        {
            get { return _loop; }
        }

        public float speed
        {
            get { return _speed; }
        }

        public float speedMultiplier
        {
            get { return _speedMultiplier; }
        }

        public bool IsName(string name)
        {
            var hash = Animator.StringToHash(name);
            return hash == _fullPathHash || hash == _shortNameHash;
        }
    }
}
