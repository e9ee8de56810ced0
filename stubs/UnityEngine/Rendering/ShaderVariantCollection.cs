// Stand-in for the Unity engine: ShaderVariantCollection, shader variants to prepare before they are drawn; warming up only marks them ready.
namespace UnityEngine
{
    public sealed class ShaderVariantCollection : Object
    {
        private bool _isWarmedUp;

        public bool isWarmedUp
        {
            get { return _isWarmedUp; }
        }

        public void WarmUp()
        {
            _isWarmedUp = true;
        }
    }
}
