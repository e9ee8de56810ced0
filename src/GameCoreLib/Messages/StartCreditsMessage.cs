/*
 * Message with no payload beyond its sender, asking for the credits.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class StartCreditsMessage : MessageBase
    {
        public StartCreditsMessage(object sender) : base(sender)
        {
        }
    }
}
