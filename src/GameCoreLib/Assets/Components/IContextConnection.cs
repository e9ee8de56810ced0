/*
 * A link between two contexts, given as references, with flags for enabled and passable.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IContextConnection
    {
        AssetRef<IContextProvider> From { get; }

        AssetRef<IContextProvider> To { get; }

        bool Enabled { get; }

        bool Passable { get; }
    }
}
