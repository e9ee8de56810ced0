using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ISequenceComponent : IAssetComponent
    {
        bool Blocking { get; }

        bool Interuptible { get; }

        // One attribute table per action, in playing order; "type" names the action (Place: PlaceAction).
        IEnumerable<IDictionary<string, string>> GetActions();
    }
}
