/*
 * Returns the file an asset came from, as its SourceFile holds it.
 */
namespace GalsaNia.GameCoreLib.Assets
{
    public static class AssetUtility
    {
        public static string GetFilename(Asset asset)
        {
            return asset.SourceFile;
        }
    }
}
