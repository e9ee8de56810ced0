/*
 * Base of the game messages; stores the sender given to its constructor.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class MessageBase : IMessage
    {
        public MessageBase(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }
}
