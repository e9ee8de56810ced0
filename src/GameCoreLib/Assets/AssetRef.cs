/*
 * Refers to an asset by its id string and resolves it lazily: each read of Asset looks the id up
 * in the AssetPool service.
 */
namespace GalsaNia.GameCoreLib.Assets
{
    public class AssetRef
    {
        public AssetRef(string assetId)
        {
            AssetId = assetId;
        }

        public string AssetId { get; private set; }

        public Asset Asset
        {
            get
            {
                var pool = ServiceLocator.GetService<AssetPool>();
                // Null when no pool is registered or the id is null or empty, so an empty
                // reference skips the lookup.
                return pool == null || string.IsNullOrEmpty(AssetId) ? null : pool.GetAssetById(AssetId);
            }
        }

        public override string ToString()
        {
            return AssetId;
        }
    }
}
