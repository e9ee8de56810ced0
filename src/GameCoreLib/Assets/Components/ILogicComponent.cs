/*
 * Contract for passing a named event with a string parameter to an asset's logic.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ILogicComponent : IAssetComponent
    {
        void SendEvent(string eventName, string parameter);
    }
}
