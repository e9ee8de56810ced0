// Stand-in for the Unity engine: AnimationClip, a named clip with a length; it carries no curves here.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private float _length;

        public AnimationClip()
        {
        }

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            _length = length;
        }

        public float length
        {
            get { return _length; }
        }

        public WrapMode wrapMode { get; set; }

        public void SampleAnimation(GameObject go, float time)
        {
            // No curves are loaded, so sampling leaves the object as it is.
        }
    }
}
