/*
 * Message carrying the IAsyncOp of a requested game stop, so receivers can follow it.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class GameStopRequestedMessage : MessageBase
    {
        public GameStopRequestedMessage(object sender, IAsyncOp operation) : base(sender)
        {
            Operation = operation;
        }

        public IAsyncOp Operation { get; private set; }
    }
}
