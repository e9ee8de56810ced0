// Stand-in for the Unity engine: Png, the PNG writer and reader behind Texture2D.EncodeToPNG and LoadImage.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static readonly uint[] CrcTable = CreateCrcTable();

        // Pixels run row by row from the bottom row up, as a texture keeps them; a PNG runs from the top row down.
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[height * (width * 4 + 1)];
            var offset = 0;
            for (var row = height - 1; row >= 0; row--)
            {
                raw[offset++] = 0;
                for (var x = 0; x < width; x++)
                {
                    var pixel = pixels[row * width + x];
                    raw[offset++] = pixel.r;
                    raw[offset++] = pixel.g;
                    raw[offset++] = pixel.b;
                    raw[offset++] = pixel.a;
                }
            }
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Fastest, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }
            var header = new byte[13];
            WriteUInt32(header, 0, (uint)width);
            WriteUInt32(header, 4, (uint)height);
            header[8] = 8;
            // Colour type 6 is 8-bit RGBA, so every PNG written here carries an alpha channel for
            // any texture format, whereas Unity writes RGB24 textures without one.
            header[9] = 6;
            using (var png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        // Reads the size of any PNG; decodes the pixels of non-interlaced 8-bit ones and gives white pixels for the others.
        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data == null || data.Length < Signature.Length + 25)
            {
                return false;
            }
            for (var i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            var idat = new MemoryStream();
            var position = Signature.Length;
            var sawHeader = false;
            while (position + 8 <= data.Length)
            {
                var length = (int)ReadUInt32(data, position);
                var type = Encoding.ASCII.GetString(data, position + 4, 4);
                var start = position + 8;
                if (length < 0 || start + length > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    width = (int)ReadUInt32(data, start);
                    height = (int)ReadUInt32(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                    sawHeader = true;
                }
                else if (type == "PLTE")
                {
                    palette = Slice(data, start, length);
                }
                else if (type == "tRNS")
                {
                    transparency = Slice(data, start, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                position = start + length + 4;
            }
            if (!sawHeader || width <= 0 || height <= 0)
            {
                return false;
            }
            var channels = Channels(colorType);
            // Unity decodes images with fewer than 8 bits per sample, such as 4-bit palette PNGs,
            // where this stub fills the texture with white instead.
            if (bitDepth != 8 || interlace != 0 || channels == 0 || colorType == 3 && palette == null)
            {
                pixels = new Color32[width * height];
                for (var i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = new Color32(255, 255, 255, 255);
                }
                return true;
            }
            var stride = width * channels;
            var raw = new byte[height * (stride + 1)];
            try
            {
                idat.Position = 0;
                using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    var read = 0;
                    int count;
                    while (read < raw.Length && (count = zlib.Read(raw, read, raw.Length - read)) > 0)
                    {
                        read += count;
                    }
                    if (read < raw.Length)
                    {
                        return false;
                    }
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            if (!Unfilter(raw, height, stride, channels))
            {
                return false;
            }
            pixels = new Color32[width * height];
            for (var row = 0; row < height; row++)
            {
                var line = row * (stride + 1) + 1;
                var target = (height - 1 - row) * width;
                for (var x = 0; x < width; x++)
                {
                    pixels[target + x] = ToColor(raw, line + x * channels, colorType, palette, transparency);
                }
            }
            return true;
        }

        private static int Channels(int colorType)
        {
            switch (colorType)
            {
                case 0:
                case 3:
                    return 1;
                case 2:
                    return 3;
                case 4:
                    return 2;
                case 6:
                    return 4;
                default:
                    return 0;
            }
        }

        private static Color32 ToColor(byte[] raw, int i, int colorType, byte[] palette, byte[] transparency)
        {
            switch (colorType)
            {
                case 0:
                    var opaque = transparency == null || transparency.Length < 2 || transparency[1] != raw[i];
                    return new Color32(raw[i], raw[i], raw[i], (byte)(opaque ? 255 : 0));
                case 2:
                    var solid = transparency == null || transparency.Length < 6
                        || transparency[1] != raw[i] || transparency[3] != raw[i + 1] || transparency[5] != raw[i + 2];
                    return new Color32(raw[i], raw[i + 1], raw[i + 2], (byte)(solid ? 255 : 0));
                case 3:
                    var index = raw[i];
                    if (index * 3 + 2 >= palette.Length)
                    {
                        return new Color32(0, 0, 0, 255);
                    }
                    var alpha = transparency != null && index < transparency.Length ? transparency[index] : (byte)255;
                    return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
                case 4:
                    return new Color32(raw[i], raw[i], raw[i], raw[i + 1]);
                default:
                    return new Color32(raw[i], raw[i + 1], raw[i + 2], raw[i + 3]);
            }
        }

        private static bool Unfilter(byte[] raw, int height, int stride, int bytesPerPixel)
        {
            for (var row = 0; row < height; row++)
            {
                var line = row * (stride + 1);
                var filter = raw[line];
                var current = line + 1;
                var previous = current - (stride + 1);
                for (var i = 0; i < stride; i++)
                {
                    int left = i >= bytesPerPixel ? raw[current + i - bytesPerPixel] : 0;
                    int up = row > 0 ? raw[previous + i] : 0;
                    int upLeft = row > 0 && i >= bytesPerPixel ? raw[previous + i - bytesPerPixel] : 0;
                    int predictor;
                    switch (filter)
                    {
                        case 0:
                            predictor = 0;
                            break;
                        case 1:
                            predictor = left;
                            break;
                        case 2:
                            predictor = up;
                            break;
                        case 3:
                            predictor = (left + up) / 2;
                            break;
                        case 4:
                            predictor = Paeth(left, up, upLeft);
                            break;
                        default:
                            return false;
                    }
                    raw[current + i] = (byte)(raw[current + i] + predictor);
                }
            }
            return true;
        }

        private static int Paeth(int left, int up, int upLeft)
        {
            var estimate = left + up - upLeft;
            var toLeft = Math.Abs(estimate - left);
            var toUp = Math.Abs(estimate - up);
            var toUpLeft = Math.Abs(estimate - upLeft);
            if (toLeft <= toUp && toLeft <= toUpLeft)
            {
                return left;
            }
            return toUp <= toUpLeft ? up : upLeft;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var header = new byte[8];
            WriteUInt32(header, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
            stream.Write(header, 0, header.Length);
            stream.Write(data, 0, data.Length);
            var crc = 0xFFFFFFFFu;
            crc = UpdateCrc(crc, header, 4, 4);
            crc = UpdateCrc(crc, data, 0, data.Length);
            var footer = new byte[4];
            WriteUInt32(footer, 0, crc ^ 0xFFFFFFFFu);
            stream.Write(footer, 0, footer.Length);
        }

        private static uint UpdateCrc(uint crc, byte[] data, int offset, int count)
        {
            for (var i = offset; i < offset + count; i++)
            {
                crc = CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            var slice = new byte[length];
            Buffer.BlockCopy(data, start, slice, 0, length);
            return slice;
        }
    }
}
