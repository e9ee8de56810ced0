/*
 * Gathers the changed properties of pooled assets, one set per asset.
 */
using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets.Serialization
{
    public interface IAssetModificationsSerializer
    {
        IEnumerable<AssetProperties> CollectAllModifications();
    }
}
