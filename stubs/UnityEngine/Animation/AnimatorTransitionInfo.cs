// Stand-in for the Unity engine: AnimatorTransitionInfo, how far a layer's cross-fade has come.
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        private float _normalizedTime;

        internal AnimatorTransitionInfo(float normalizedTime)
        {
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }
    }
}
