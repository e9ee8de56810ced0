/*
 * Message naming the asset id added to the inventory and whether a popup should show for it; both
 * values are fixed at construction.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class AssetAddedToInventoryMessage : MessageBase
    {
        public AssetAddedToInventoryMessage(object sender, string assetId, bool showPopup) : base(sender)
        {
            AssetId = assetId;
            ShowPopup = showPopup;
        }

        public string AssetId { get; private set; }

        public bool ShowPopup { get; private set; }
    }
}
