// Stand-in for the Unity engine: Texture3D, a volume texture with its format.
namespace UnityEngine
{
    public class Texture3D : Texture
    {
        public TextureFormat format { get; private set; }
    }
}
