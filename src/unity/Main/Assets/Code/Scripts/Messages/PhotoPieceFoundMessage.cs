/*
 * A message with no payload beyond its sender, for a found photo piece.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class PhotoPieceFoundMessage : MessageBase
    {
        public PhotoPieceFoundMessage(object sender) : base(sender)
        { }
    }
}
