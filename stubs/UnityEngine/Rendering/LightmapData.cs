// Stand-in for the Unity engine: LightmapData, the textures of one lightmap.
namespace UnityEngine
{
    public class LightmapData
    {
        public Texture2D lightmapLight { get; set; }

        public Texture2D lightmapDir { get; set; }
    }
}
