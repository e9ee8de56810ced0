/*
 * Exposes a vision setup stored in the owning asset's properties: whether it is on, its hotspots
 * and start spots, the actors it follows, an animation, a speed and a distance range for tracking
 * actors. Only Enabled can be written; every other value is read through the base class on each
 * access, so property changes show on the next read.
 */
using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class VisionComponent : AssetComponent, IVisionComponent
    {
        public bool Enabled
        {
            get { return GetBool("Enabled"); }
            set { SetBool("Enabled", value); }
        }

        public IEnumerable<AssetRef<IVisionHotspotComponent>> Hotspots
        {
            get { return GetRefs<IVisionHotspotComponent>("Hotspots"); }
        }

        public IEnumerable<AssetRef<IVisionHotspotComponent>> StartSpots
        {
            get { return GetRefs<IVisionHotspotComponent>("StartSpots"); }
        }

        public IEnumerable<AssetRef<IAssetComponent>> VisionActors
        {
            get { return GetRefs<IAssetComponent>("VisionActors"); }
        }

        public string AnimationName
        {
            get { return Get("AnimationName", string.Empty); }
        }

        public float VisionSpeed
        {
            // An unset speed reads as 1, not 0.
            get { return GetFloat("VisionSpeed", 1f); }
        }

        public bool ActorTracking
        {
            get { return GetBool("ActorTracking"); }
        }

        public float MinActorDistance
        {
            // Min and max are read separately; nothing here checks that the minimum is at most the
            // maximum.
            get { return GetFloat("MinActorDistance"); }
        }

        public float MaxActorDistance
        {
            get { return GetFloat("MaxActorDistance"); }
        }
    }
}
