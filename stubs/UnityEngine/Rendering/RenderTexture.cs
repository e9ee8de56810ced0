// Stand-in for the Unity engine: RenderTexture and RenderTextureFormat, a render target that nothing is rendered to.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        ARGB2101010 = 8,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16
    }

    public class RenderTexture : Texture
    {
        private int _depth;
        private RenderTextureFormat _format;

        // The default format is the platform's usual color format, ARGB32.
        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
            _depth = depth;
            _format = RenderTextureFormat.ARGB32;
        }

        public static RenderTexture active { get; set; }

        public RenderTextureFormat format
        {
            get { return _format; }
        }
    }
}
