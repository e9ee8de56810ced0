/*
 * An inventory item's representation, extended with a title text, an image name, animation actor
 * names and references to hotspot interaction components.
 */
using System.Collections.Generic;
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IInventoryAssetComponent : IAssetRepresentationComponent
    {
        AssetRef<ITextComponent> ItemTitle { get; }

        string ImageName { get; }

        string AnimationActorNames { get; }

        IEnumerable<AssetRef<IInteractionComponent>> Hotspots { get; }
    }
}
