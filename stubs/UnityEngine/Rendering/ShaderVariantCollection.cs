// Stand-in for the Unity engine: ShaderVariantCollection, shader variants to prepare before they are drawn; nothing is drawn here, so warming up has nothing to do.
namespace UnityEngine
{
    public sealed class ShaderVariantCollection : Object
    {
        public void WarmUp()
        {
        }
    }
}
