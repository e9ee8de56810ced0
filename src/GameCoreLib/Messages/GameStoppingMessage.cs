/*
 * Message with no payload beyond its sender, telling that the game is stopping.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class GameStoppingMessage : MessageBase
    {
        public GameStoppingMessage(object sender) : base(sender)
        {
        }
    }
}
