/*
 * Contract for an achievement's index on each of two platforms.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IAchievementComponent : IAssetComponent
    {
        int Ps4Index { get; }

        int XBoxOneIndex { get; }
    }
}
