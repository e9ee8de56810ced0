/*
 * Message carrying the new active state of the dialog system.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class DialogSystemActiveChagedMessage : MessageBase
    {
        public DialogSystemActiveChagedMessage(object sender, bool active) : base(sender)
        {
            Active = active;
        }

        public bool Active { get; private set; }
    }
}
