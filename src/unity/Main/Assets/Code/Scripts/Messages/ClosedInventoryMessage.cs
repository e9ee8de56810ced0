/*
 * A sender-only message, distinct from CloseInventoryMessage, for an inventory that has closed.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ClosedInventoryMessage : MessageBase
    {
        public ClosedInventoryMessage(object sender) : base(sender)
        { }
    }
}
