/*
 * An asset component that exposes a speaker's actor names as one string.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ISpeakerComponent : IAssetComponent
    {
        string ActorNames { get; }
    }
}
