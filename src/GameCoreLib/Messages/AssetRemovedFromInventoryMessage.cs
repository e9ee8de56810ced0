/*
 * Message naming the asset id removed from the inventory.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class AssetRemovedFromInventoryMessage : MessageBase
    {
        public AssetRemovedFromInventoryMessage(object sender, string assetId) : base(sender)
        {
            AssetId = assetId;
        }

        public string AssetId { get; private set; }
    }
}
