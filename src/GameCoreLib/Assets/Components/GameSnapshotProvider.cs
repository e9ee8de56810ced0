using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    // A game to start as the package describes it, e.g. a new game: the properties "Contexts" (comma-separated
    // context ids), "ActivePlayer", "ActiveCameraId" and "ContextTag" name where it begins.
    public class GameSnapshotProvider : AssetComponent, IGameSnapshotProviderComponent
    {
        public string ContextTag
        {
            get { return Get("ContextTag", string.Empty); }
        }

        public IEnumerable<IContextProvider> CurrentContexts
        {
            get { return GetRefs<IContextProvider>("Contexts").Select(c => c.Component).Where(c => c != null).ToList(); }
        }

        public AssetRef<IContextReciever> ActivePlayer
        {
            get { return GetRef<IContextReciever>("ActivePlayer"); }
            set { Set("ActivePlayer", value == null ? null : value.AssetId); }
        }

        public string ActiveCameraId
        {
            get { return Get("ActiveCameraId"); }
        }

        public TimeSpan PlayedTime
        {
            get { return TimeSpan.Zero; }
        }

        public void Initialize()
        {
        }

        public void Activate()
        {
        }
    }
}
