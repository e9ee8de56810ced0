/*
 * Message carrying the new blocking state of the action sequence player, fixed at construction.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class ActionSequencePlayerBlockingChangedMessage : MessageBase
    {
        public ActionSequencePlayerBlockingChangedMessage(object sender, bool blocking) : base(sender)
        {
            Blocking = blocking;
        }

        public bool Blocking { get; private set; }
    }
}
