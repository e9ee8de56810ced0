/*
 * Pauses and resumes per cause; IsPaused is given causes to ignore.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface ITimeScaleManager
    {
        void Pause(PauseCause cause);

        void Resume(PauseCause cause);

        bool IsPaused(PauseCause ignoreCauses);
    }
}
