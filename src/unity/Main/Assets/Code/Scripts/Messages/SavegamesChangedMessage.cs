/*
 * Message with no payload; receivers get only its type and sender.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class SavegamesChangedMessage : MessageBase
    {
        public SavegamesChangedMessage(object sender) : base(sender)
        { }
    }
}
