/*
 * Message naming a layer with its old and new context ids; unlike CurrentContextChangedMessage, it
 * carries no context object and no tag.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class CurrentContextChangingMessage : MessageBase
    {
        public CurrentContextChangingMessage(object sender, string layer, string oldContextId, string newContextId) : base(sender)
        {
            Layer = layer;
            OldContextId = oldContextId;
            NewContextId = newContextId;
        }

        public string Layer { get; private set; }

        public string OldContextId { get; private set; }

        public string NewContextId { get; private set; }
    }
}
