/*
 * Message carrying an IAsyncOp to show loading for; the operation comes before the sender here.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class ShowLoadingIndicatorMessage : MessageBase
    {
        public ShowLoadingIndicatorMessage(IAsyncOp operation, object sender) : base(sender)
        {
            Operation = operation;
        }

        public IAsyncOp Operation { get; private set; }
    }
}
