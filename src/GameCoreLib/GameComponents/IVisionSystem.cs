using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IVisionSystem
    {
        IVisionComponent CurrentVision { get; }

        int CurrentHotspot { get; }

        void SetVisionStartIntensity(float intensity);
    }
}
