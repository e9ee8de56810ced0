/*
 * Message carrying the saved asset; AssetId reads Content.Id on each access, so Content must not
 * be null.
 */
using GalsaNia.GameCoreLib.Assets;

namespace GalsaNia.GameCoreLib.Messages
{
    public class AssetSavedMessage : MessageBase
    {
        public AssetSavedMessage(object sender, Asset content) : base(sender)
        {
            Content = content;
        }

        public Asset Content { get; private set; }

        public string AssetId
        {
            get { return Content.Id; }
        }
    }
}
