/*
 * Message carrying the IAsyncOp of a requested game start, so receivers can follow it.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class GameStartRequestedMessage : MessageBase
    {
        public GameStartRequestedMessage(object sender, IAsyncOp operation) : base(sender)
        {
            Operation = operation;
        }

        public IAsyncOp Operation { get; private set; }
    }
}
