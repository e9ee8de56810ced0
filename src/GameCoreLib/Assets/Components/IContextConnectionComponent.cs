/*
 * Contract for a component holding an active flag and a set of connections between contexts.
 */
using System.Collections.Generic;
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IContextConnectionComponent : IAssetComponent
    {
        bool IsActive { get; }

        IEnumerable<IContextConnection> Connections { get; }
    }
}
