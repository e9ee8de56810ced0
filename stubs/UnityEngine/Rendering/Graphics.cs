// Stand-in for the Unity engine: Graphics, the drawing calls; nothing is drawn here.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Leaves dest as it was, while Unity copies source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
