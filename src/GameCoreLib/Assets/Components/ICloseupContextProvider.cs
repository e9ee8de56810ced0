/*
 * A context provider that also tells whether the player can move and is visible.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ICloseupContextProvider : IContextProvider
    {
        bool PlayerMovable { get; }

        bool PlayerVisible { get; }
    }
}
