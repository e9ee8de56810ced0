/*
 * Presents an inventory item from its owner's properties. Missing string values come back empty
 * rather than null, and the title and hotspots are references that are resolved by id only when
 * read.
 */
using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class InventoryAssetComponent : AssetComponent, IInventoryAssetComponent
    {
        public string PackageName
        {
            get { return Get("PackageName", string.Empty); }
        }

        public string PrefabName
        {
            get { return Get("PrefabName", string.Empty); }
        }

        public AssetRef<ITextComponent> ItemTitle
        {
            // Null rather than an empty reference when no title is set, because GetRef by itself
            // never returns null.
            get { return string.IsNullOrEmpty(Get("ItemTitle")) ? null : GetRef<ITextComponent>("ItemTitle"); }
        }

        public string ImageName
        {
            get { return Get("ImageName", string.Empty); }
        }

        public string AnimationActorNames
        {
            get { return Get("AnimationActorNames", string.Empty); }
        }

        public IEnumerable<AssetRef<IInteractionComponent>> Hotspots
        {
            // Gives one reference per comma-separated id and builds them anew on each read.
            get { return GetRefs<IInteractionComponent>("Hotspots"); }
        }
    }
}
