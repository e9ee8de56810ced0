// Stand-in for the Unity engine: Texture3D, a volume texture with its size and format.
using System;

namespace UnityEngine
{
    public class Texture3D : Texture
    {
        private TextureFormat _format;

        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            _width = Math.Max(0, width);
            _height = Math.Max(0, height);
            _format = format;
        }

        public TextureFormat format
        {
            get { return _format; }
        }
    }
}
