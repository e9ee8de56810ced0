/*
 * Message carrying the new active state of the action sequence player, fixed at construction.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class ActionSequencePlayerActiveChangedMessage : MessageBase
    {
        public ActionSequencePlayerActiveChangedMessage(object sender, bool active) : base(sender)
        {
            Active = active;
        }

        public bool Active { get; private set; }
    }
}
