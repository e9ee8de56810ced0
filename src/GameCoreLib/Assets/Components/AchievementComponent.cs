/*
 * Exposes an achievement's per-platform indexes, parsed as integers from the owner's properties
 * and 0 when missing or unparsable.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class AchievementComponent : AssetComponent, IAchievementComponent
    {
        public int Ps4Index
        {
            get { return GetInt("Ps4Index"); }
        }

        public int XBoxOneIndex
        {
            get { return GetInt("XBoxOneIndex"); }
        }
    }
}
