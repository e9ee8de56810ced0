/*
 * An asset component with Enter and Exit calls for a trigger.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ITriggerComponent : IAssetComponent
    {
        void Enter();

        void Exit();
    }
}
