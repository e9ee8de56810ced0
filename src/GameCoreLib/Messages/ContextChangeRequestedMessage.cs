/*
 * Message asking for the context on a layer to change to the given new context id; both strings
 * are fixed at construction.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class ContextChangeRequestedMessage : MessageBase
    {
        public ContextChangeRequestedMessage(object sender, string layer, string newContextId) : base(sender)
        {
            Layer = layer;
            NewContextId = newContextId;
        }

        public string Layer { get; private set; }

        public string NewContextId { get; private set; }
    }
}
