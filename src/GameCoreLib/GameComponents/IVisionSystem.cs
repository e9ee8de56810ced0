/*
 * DefaultVisionSystem implements it: PreviewVision makes a vision current, StartVision enables it,
 * and StopVision clears it.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IVisionSystem
    {
        IVisionComponent CurrentVision { get; }

        int CurrentHotspot { get; }

        void SetVisionStartIntensity(float intensity);

        void PreviewVision(IVisionComponent vision);

        void StartVision();

        void StopVision(bool keepEffects = false);
    }
}
