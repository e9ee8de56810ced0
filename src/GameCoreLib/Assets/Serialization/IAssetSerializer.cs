/*
 * Replaces one asset's properties with those read from a stream.
 */
using System.IO;

namespace GalsaNia.GameCoreLib.Assets.Serialization
{
    public interface IAssetSerializer
    {
        void ReloadAsset(Asset asset, Stream stream);
    }
}
