// Stand-in for the Unity engine: Texture2D, a texture whose pixels are kept in memory, written as a real PNG and read from one.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color32[] _pixels;
        private TextureFormat _format;
        private bool _readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        // A new texture's memory is cleared: every pixel is transparent black until it is set.
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = Math.Max(0, width);
            _height = Math.Max(0, height);
            _format = textureFormat;
            _pixels = new Color32[_width * _height];
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (!CheckReadable() || _pixels.Length == 0)
            {
                return;
            }
            _pixels[Wrap(y, _height) * _width + Wrap(x, _width)] = color;
        }

        public Color[] GetPixels()
        {
            if (!CheckReadable())
            {
                return new Color[0];
            }
            var colors = new Color[_pixels.Length];
            for (var i = 0; i < colors.Length; i++)
            {
                colors[i] = _pixels[i];
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            if (!CheckReadable())
            {
                return;
            }
            if (colors == null || colors.Length < _pixels.Length)
            {
                Debug.LogError("SetPixels: size of data to be filled was larger than array size");
                return;
            }
            for (var i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = colors[i];
            }
        }

        // Uploads the pixels to the graphics card, of which there is none here.
        public void Apply()
        {
        }

        // Reads from the active render texture, or the screen; nothing is rendered to either, so the pixels read are cleared ones.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (!CheckReadable())
            {
                return;
            }
            var active = RenderTexture.active;
            var sourceWidth = active != null ? active.width : Screen.width;
            var sourceHeight = active != null ? active.height : Screen.height;
            var xMin = (int)source.xMin;
            var yMin = (int)source.yMin;
            var width = (int)source.width;
            var height = (int)source.height;
            if (xMin < 0 || yMin < 0 || xMin + width > sourceWidth || yMin + height > sourceHeight
                || destX < 0 || destY < 0 || destX + width > _width || destY + height > _height)
            {
                Debug.LogError("Trying to read pixel out of bounds");
            }
            for (var y = Math.Max(0, destY); y < Math.Min(_height, destY + height); y++)
            {
                for (var x = Math.Max(0, destX); x < Math.Min(_width, destX + width); x++)
                {
                    _pixels[y * _width + x] = new Color32(0, 0, 0, 0);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            if (!CheckReadable())
            {
                return null;
            }
            return Png.Encode(_width, _height, _pixels);
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        // Reads a PNG; the texture takes its size and pixels, in ARGB32 as Unity loads PNG files.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int width;
            int height;
            Color32[] pixels;
            if (!Png.TryDecode(data, out width, out height, out pixels))
            {
                return false;
            }
            _width = width;
            _height = height;
            _pixels = pixels;
            _format = TextureFormat.ARGB32;
            _readable = !markNonReadable;
            return true;
        }

        private bool CheckReadable()
        {
            if (!_readable)
            {
                Debug.LogError("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
            }
            return _readable;
        }

        // Coordinates outside the texture repeat, as the default wrap mode does.
        private static int Wrap(int value, int size)
        {
            var wrapped = value % size;
            return wrapped < 0 ? wrapped + size : wrapped;
        }
    }
}
