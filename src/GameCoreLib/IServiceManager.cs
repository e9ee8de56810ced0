/*
 * Registers services as instances, named singletons, aliases or servers on a port, and looks them
 * up by type.
 */
using System;

namespace GalsaNia.GameCoreLib
{
    public interface IServiceManager
    {
        void RegisterInstance<T>(T instance);

        void RegisterInstance<T>(string name, T instance);

        void RegisterSingleton<TInterface, TImplementation>(string name) where TImplementation : TInterface;

        /// <summary>
        /// GameCoreRoot uses it to reach one AssetSerializer registration through three further
        /// interfaces.
        /// </summary>
        void RegisterAlias<TAlias, TTarget>(string name);

        void RegisterServer<TInterface, TImplementation>(string name, int port) where TImplementation : TInterface;

        void RegisterRemoteServer<TInterface, TImplementation>(string name, string host, int port) where TImplementation : TInterface;

        T GetService<T>();

        object GetService(Type type);
    }
}
