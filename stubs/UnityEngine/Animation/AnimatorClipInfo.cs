// Stand-in for the Unity engine: AnimatorClipInfo, a clip a layer plays and its weight.
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        private AnimationClip _clip;
        private float _weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            _clip = clip;
            _weight = weight;
        }

        public AnimationClip clip
        {
            get { return _clip; }
        }

        public float weight
        {
            get { return _weight; }
        }
    }
}
