/*
 * Message naming the asset id that was interacted with and the interaction mode as a string, both
 * fixed at construction.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class AssetInteractedMessage : MessageBase
    {
        public AssetInteractedMessage(object sender, string assetId, string interactionMode) : base(sender)
        {
            AssetId = assetId;
            InteractionMode = interactionMode;
        }

        public string AssetId { get; private set; }

        public string InteractionMode { get; private set; }
    }
}
