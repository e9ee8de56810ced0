/*
 * Describes a vision: an enable switch, hotspots and start spots, the actors involved, an
 * animation name, a speed, and actor tracking bounded by minimum and maximum distances.
 */
using System.Collections.Generic;
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IVisionComponent : IAssetComponent
    {
        /// <summary>
        /// DefaultVisionSystem sets this to true when starting a vision and to false when stopping
        /// it.
        /// </summary>
        bool Enabled { get; set; }

        IEnumerable<AssetRef<IVisionHotspotComponent>> Hotspots { get; }

        IEnumerable<AssetRef<IVisionHotspotComponent>> StartSpots { get; }

        IEnumerable<AssetRef<IAssetComponent>> VisionActors { get; }

        string AnimationName { get; }

        float VisionSpeed { get; }

        bool ActorTracking { get; }

        float MinActorDistance { get; }

        float MaxActorDistance { get; }
    }
}
