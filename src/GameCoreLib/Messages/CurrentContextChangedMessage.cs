/*
 * Message for a change of the current context on one layer, carrying the old context as an id, the
 * new one as an IContextProvider and a tag string, all fixed at construction.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Messages
{
    public class CurrentContextChangedMessage : MessageBase
    {
        public CurrentContextChangedMessage(object sender, string layer, string oldContextId, IContextProvider newContext, string contextChangedTag) : base(sender)
        {
            Layer = layer;
            OldContextId = oldContextId;
            NewContext = newContext;
            ContextChangedTag = contextChangedTag;
        }

        public string Layer { get; private set; }

        public string OldContextId { get; private set; }

        public IContextProvider NewContext { get; private set; }

        /// <summary>
        /// Computed on each read from NewContext through GetAssetId rather than stored.
        /// </summary>
        public string NewContextId
        {
            get { return NewContext.GetAssetId(); }
        }

        public string ContextChangedTag { get; private set; }
    }
}
