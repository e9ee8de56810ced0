/*
 * Lists gameplay records and can revert the game to a chosen one.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging
{
    public interface IGameplayRecorder
    {
        IEnumerable<IGameplayRecord> Records { get; }

        void RevertTo(IGameplayRecord record);
    }
}
