/*
 * A message with no payload beyond its sender, for unlocking the inventory.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class UnlockInventoryMessage : MessageBase
    {
        public UnlockInventoryMessage(object sender) : base(sender)
        { }
    }
}
