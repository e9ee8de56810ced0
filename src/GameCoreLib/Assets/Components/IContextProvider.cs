/*
 * Contract for a context: its layer, an optional parent, the root reached through parents, a
 * resource suffix, and player running and sneaking flags.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IContextProvider : IAssetComponent
    {
        string Layer { get; }

        AssetRef<IContextProvider> Parent { get; }

        AssetRef<IContextProvider> RootContext { get; }

        string AdditionalResourcePostfix { get; }

        bool PlayerRunning { get; }

        bool PlayerSneaking { get; }
    }
}
