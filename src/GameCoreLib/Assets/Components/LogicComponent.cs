/*
 * Looks up the sequence id for an event, resolves the sequence component through the AssetPool
 * service and passes it to the ActionSequencePlayer service. Neither service lookup is checked for
 * null, so both services must be registered before an event is sent.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    // The asset's logic: an event plays the sequence that the property "on.<event>" names.
    public class LogicComponent : AssetComponent, ILogicComponent
    {
        public void SendEvent(string eventName, string parameter)
        {
            var sequenceId = Get("on." + eventName);
            // A missing or empty handler is logged and ignored rather than raised as an error.
            if (string.IsNullOrEmpty(sequenceId))
            {
                Logger.Log("Logic of '" + Owner.Id + "' has no reaction to '" + eventName + "'");
                return;
            }
            var sequence = ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>(sequenceId);
            // An id that doesn't resolve to an ISequenceComponent is logged and skipped.
            if (sequence == null)
            {
                Logger.Log("Logic of '" + Owner.Id + "' names the unknown sequence '" + sequenceId + "'");
                return;
            }
            ServiceLocator.GetService<ActionSequencePlayer>().PlaySequence(sequence, -1, true);
        }
    }
}
