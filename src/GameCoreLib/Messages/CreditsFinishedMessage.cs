/*
 * Message with no payload beyond its sender, telling that the credits finished.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class CreditsFinishedMessage : MessageBase
    {
        public CreditsFinishedMessage(object sender) : base(sender)
        {
        }
    }
}
