/*
 * Static access to the current service manager; with none set, lookups return default(T).
 */
namespace GalsaNia.GameCoreLib
{
    public static class ServiceLocator
    {
        public static IServiceManager Instance { get; internal set; }

        public static T GetService<T>()
        {
            return Instance == null ? default(T) : Instance.GetService<T>();
        }
    }
}
