/*
 * Message with no payload; subscribers learn only that it was sent, and by whom.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class PlatformToolkitInitializedMessage : MessageBase
    {
        public PlatformToolkitInitializedMessage(object sender) : base(sender)
        { }
    }
}
