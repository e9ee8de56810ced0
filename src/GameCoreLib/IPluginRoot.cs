/*
 * A plugin's entry point; GameCoreRoot.Create passes it the service manager to register into.
 */
namespace GalsaNia.GameCoreLib
{
    public interface IPluginRoot
    {
        void Configure(IServiceManager services);
    }
}
