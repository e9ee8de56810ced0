/*
 * Maps context ids to the package names they require.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface IContextResourceMapping
    {
        IEnumerable<string> GetRequiredPackagesForContextIds(string[] contextIds);
    }
}
