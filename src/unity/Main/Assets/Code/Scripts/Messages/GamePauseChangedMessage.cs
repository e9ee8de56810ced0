/*
 * Bus message reporting the new paused state as a single flag, together with the sender.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class GamePauseChangedMessage : MessageBase
    {
        public readonly bool IsPaused;

        public GamePauseChangedMessage(object sender, bool isPaused) : base(sender)
        {
            this.IsPaused = isPaused;
        }
    }
}
