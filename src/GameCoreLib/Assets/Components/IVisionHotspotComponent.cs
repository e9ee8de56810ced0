/*
 * A hotspot within a vision, with its own enable switch, activation timing and slowdown, and a
 * sequence for timeouts. Its methods add or remove timeout seconds and read a timeout intensity.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IVisionHotspotComponent : IAssetComponent
    {
        bool Enabled { get; }

        bool HotspotEnabled { get; set; }

        bool IsActivatable { get; }

        float ActivationTime { get; }

        float ActivationDuration { get; }

        float SlowdownDuration { get; }

        AssetRef<ISequenceComponent> TimeoutSequence { get; }

        void Enable();

        void Disable();

        void Reset();

        void AddTimeout(float seconds);

        void RemoveTimeout(float seconds);

        float GetTimeoutIntensity();
    }
}
