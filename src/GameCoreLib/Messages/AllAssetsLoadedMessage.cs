/*
 * Message with no payload beyond its sender, telling that all assets loaded.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class AllAssetsLoadedMessage : MessageBase
    {
        public AllAssetsLoadedMessage(object sender) : base(sender)
        {
        }
    }
}
