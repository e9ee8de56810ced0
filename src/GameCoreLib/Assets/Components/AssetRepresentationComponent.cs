/*
 * Reads the asset's PackageName and PrefabName properties through the component's Get helper,
 * passing an empty string as the default.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class AssetRepresentationComponent : AssetComponent, IAssetRepresentationComponent
    {
        public string PackageName
        {
            get { return Get("PackageName", string.Empty); }
        }

        public string PrefabName
        {
            get { return Get("PrefabName", string.Empty); }
        }
    }
}
