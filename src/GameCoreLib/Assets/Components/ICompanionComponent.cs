/*
 * Contract for a component that tells whether its asset is a companion.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ICompanionComponent : IAssetComponent
    {
        bool IsCompanion { get; }
    }
}
