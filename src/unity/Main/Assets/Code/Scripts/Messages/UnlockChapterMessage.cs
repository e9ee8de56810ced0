/*
 * A message carrying its sender and the id of the chapter to unlock, fixed at construction.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class UnlockChapterMessage : MessageBase
    {
        public readonly int ChapterId;

        public UnlockChapterMessage(object sender, int chapterId) : base(sender)
        {
            this.ChapterId = chapterId;
        }
    }
}
