/*
 * Contract for testing whether the component belongs to a given context or root context.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IContextReciever : IAssetComponent
    {
        bool IsInRootContext(AssetRef<IContextProvider> rootContext);

        bool IsInContext(AssetRef<IContextProvider> context);
    }
}
