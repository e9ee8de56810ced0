/*
 * Reads the id of the asset owning a component, giving null when the component or its owner is
 * missing.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Util
{
    public static class AssetComponentUtility
    {
        public static string GetAssetId(this IAssetComponent component)
        {
            return component == null || component.Owner == null ? null : component.Owner.Id;
        }
    }
}
