/*
 * Typed asset reference whose Component resolves the asset on each read and returns its T
 * component, or null when the asset is missing.
 */
namespace GalsaNia.GameCoreLib.Assets
{
    public class AssetRef<T> : AssetRef where T : class
    {
        public AssetRef(string assetId) : base(assetId)
        {
        }

        public T Component
        {
            get
            {
                var asset = Asset;
                return asset == null ? null : asset.GetComponent<T>();
            }
        }
    }
}
