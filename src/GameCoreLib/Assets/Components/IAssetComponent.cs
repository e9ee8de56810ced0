/*
 * Common contract of asset components, each exposing the asset it belongs to.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IAssetComponent
    {
        Asset Owner { get; }
    }
}
