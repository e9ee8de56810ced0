// Stand-in for the Unity engine: Texture, the base of the textures, with their size.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width;
        internal int _height;

        public int width
        {
            get { return _width; }
        }

        public int height
        {
            get { return _height; }
        }
    }
}
