/*
 * A message carrying only its sender, used to request closing the inventory.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class CloseInventoryMessage : MessageBase
    {
        public CloseInventoryMessage(object sender) : base(sender)
        { }
    }
}
