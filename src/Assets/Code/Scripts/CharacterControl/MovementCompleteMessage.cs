/*
 * A message-base message carrying a tag string and a MovementResult, plus the sender passed to the
 * base.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public class MovementCompleteMessage : MessageBase
    {
        public readonly string Tag;
        public readonly MovementResult Result;

        public MovementCompleteMessage(object sender, string tag, MovementResult result)
            : base(sender)
        {
            Tag = tag;
            Result = result;
        }
    }
}
