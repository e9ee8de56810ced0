using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib
{
    public interface ISequenceComponent : IAssetComponent
    {
        bool Blocking { get; }

        bool Interuptible { get; }

        // One attribute table per action, in playing order; "type" names the action (Place: PlaceAction).
        IEnumerable<IDictionary<string, string>> GetActions();
    }
}
