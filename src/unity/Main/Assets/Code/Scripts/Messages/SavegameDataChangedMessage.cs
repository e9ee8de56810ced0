/*
 * Bus message carrying the SavegameItem whose data changed. Unlike the other message fields here,
 * Item is a public writable field, not readonly.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class SavegameDataChangedMessage : MessageBase
    {
        public SavegameItem Item;

        public SavegameDataChangedMessage(object sender, SavegameItem item) : base(sender)
        {
            this.Item = item;
        }
    }
}
