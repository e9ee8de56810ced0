/*
 * Contract for a component naming the package and prefab that represent an asset.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IAssetRepresentationComponent : IAssetComponent
    {
        string PackageName { get; }

        string PrefabName { get; }
    }
}
