using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ShowInventoryMessage : MessageBase
    {
        // the item to examine; without one the inventory list opens
        public readonly string AssetId;
        public readonly bool LockInventory;

        public ShowInventoryMessage(object sender, string assetId, bool lockInventory) : base(sender)
        {
            this.AssetId = assetId;
            this.LockInventory = lockInventory;
        }
    }
}
