/*
 * Message with no payload; only its type and sender reach subscribers.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class GameRootInitializedMessage : MessageBase
    {
        public GameRootInitializedMessage(object sender) : base(sender)
        { }
    }
}
