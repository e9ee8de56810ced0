/*
 * Passes the entering and leaving of the owning asset to its own logic as "trigger.Enter" and
 * "trigger.Exit", with the asset id.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class TriggerComponent : AssetComponent, ITriggerComponent
    {
        public void Enter()
        {
            Owner.Logic.Component.SendEvent("trigger.Enter", Owner.Id);
        }

        public void Exit()
        {
            Owner.Logic.Component.SendEvent("trigger.Exit", Owner.Id);
        }
    }
}
