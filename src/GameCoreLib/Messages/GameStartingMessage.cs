/*
 * Message with no payload beyond its sender, telling that the game is starting.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class GameStartingMessage : MessageBase
    {
        public GameStartingMessage(object sender) : base(sender)
        {
        }
    }
}
