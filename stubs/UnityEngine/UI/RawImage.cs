// Stand-in for the Unity engine: RawImage, a Graphic that shows a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }
}
