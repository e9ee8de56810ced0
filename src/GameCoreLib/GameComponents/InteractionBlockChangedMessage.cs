/*
 * Carries the blocked operations; receivers test it for any block at all or only against the
 * operations they care about.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public class InteractionBlockChangedMessage : MessageBase
    {
        public InteractionBlockChangedMessage(object sender, BlockOperations blocked) : base(sender)
        {
            Blocked = blocked;
        }

        public BlockOperations Blocked { get; private set; }

        public bool MayInteract()
        {
            return Blocked == BlockOperations.None;
        }

        /// <summary>
        /// Only bits shared with operations count, so a block on other operations still allows
        /// these.
        /// </summary>
        public bool MayInteract(BlockOperations operations)
        {
            return (Blocked & operations) == BlockOperations.None;
        }
    }
}
