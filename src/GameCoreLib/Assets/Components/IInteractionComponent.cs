/*
 * Contract for an asset's interaction modes: listing them, reading a mode's position, duration and
 * text, and telling whether any exist.
 */
using System.Collections.Generic;
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IInteractionComponent : IAssetComponent
    {
        IEnumerable<string> GetInteractionModes();

        int GetInteractionIndex(string mode);

        float GetInteractionDuration(string mode);

        AssetRef<ITextComponent> GetInteractionText(string mode);

        bool HasInteractions();
    }
}
