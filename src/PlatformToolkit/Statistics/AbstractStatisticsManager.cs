/*
 * Declares abstract operations to set a named int or float statistic and to unlock an achievement
 * by id.
 */
namespace GalsaNia.PlatformToolkit.Statistics
{
    public abstract class AbstractStatisticsManager
    {
        public abstract void SetStat(string name, int value);

        public abstract void SetStat(string name, float value);

        public abstract void UnlockAchievement(string id);
    }
}
