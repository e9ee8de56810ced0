/*
 * Opens a package through the base loader and checks its first two bytes. When they match the gzip
 * signature, the stream is wrapped in a decompressing GZipStream; otherwise the raw stream is
 * returned.
 */
using System.IO;
using System.IO.Compression;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.StateChart.Engine;

namespace GalsaNia.BlackMirror.Assets.Code.Assets
{
    // The player's loader: a logic package is read as it is, or unpacked when it was written with gzip.
    public class CompressedAssetLoader : DefaultAssetLoader
    {
        private const int GZIP_MAGIC_1 = 0x1f;
        private const int GZIP_MAGIC_2 = 0x8b;

        public CompressedAssetLoader(AssetPool pool, IMessageBus bus, IDataBindingFactory bindingFactory) : base(pool, bus, bindingFactory)
        {
        }

        protected override Stream OpenPackage(string file)
        {
            var stream = base.OpenPackage(file);

            var first = stream.ReadByte();
            var second = stream.ReadByte();
            // Rewinds so that both the decompressor and a plain reader start at byte zero. The
            // base loader's stream must therefore be seekable.
            stream.Position = 0;

            // ReadByte yields -1 at end of stream, so an empty or one-byte package never matches
            // and is returned unchanged.
            if (first == GZIP_MAGIC_1 && second == GZIP_MAGIC_2)
            {
                return new GZipStream(stream, CompressionMode.Decompress);
            }

            return stream;
        }
    }
}
