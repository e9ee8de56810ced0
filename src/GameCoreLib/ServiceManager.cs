/*
 * Holds registrations keyed by service type and name. Each one is an instance, an implementation
 * type built lazily, or an alias to another type. GetService picks a registration and Resolve
 * turns it into an object. Building goes through Create, which fills constructor parameters by
 * calling GetService recursively. Each registration has its own lock, so a singleton is built once
 * even under concurrent requests, and the building thread is recorded to catch dependency cycles.
 * Server registrations also keep RemoteServer objects in a static list shared by all managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Remoting;

namespace GalsaNia.GameCoreLib
{
    // Services by type and name. Singletons are built on first request, their constructors' parameters filled
    // with other services; an alias answers with its target; null is the answer for what isn't registered.
    public class ServiceManager : IServiceManager
    {
        /// <summary>
        /// Guarded by its own lock. A registration's lock is taken only after this one is released,
        /// so a lookup never holds both.
        /// </summary>
        private readonly List<Registration> _registrations = new List<Registration>();
        // the servers of every root: a new root stops them, so that their ports are free again
        private static readonly List<RemoteServer> _servers = new List<RemoteServer>();

        /// <summary>
        /// The Register methods set at most one of Instance, Implementation and AliasTarget;
        /// Resolve fills a singleton's Instance later.
        /// </summary>
        private class Registration
        {
            public Type ServiceType;
            public string Name;
            public object Instance;
            public Type Implementation;
            public Type AliasTarget;
            /// <summary>
            /// The thread building the instance right now, or null.
            /// </summary>
            public Thread Creator;
            public readonly object Lock = new object();
        }

        public void RegisterInstance<T>(T instance)
        {
            // An empty name marks the default registration, which GetService prefers.
            RegisterInstance(string.Empty, instance);
        }

        public void RegisterInstance<T>(string name, T instance)
        {
            // A null instance registers nothing usable: Resolve returns null for it.
            Add(new Registration { ServiceType = typeof(T), Name = name, Instance = instance });
        }

        public void RegisterSingleton<TInterface, TImplementation>(string name) where TImplementation : TInterface
        {
            Add(new Registration { ServiceType = typeof(TInterface), Name = name, Implementation = typeof(TImplementation) });
        }

        public void RegisterAlias<TAlias, TTarget>(string name)
        {
            Add(new Registration { ServiceType = typeof(TAlias), Name = name, AliasTarget = typeof(TTarget) });
        }

        public void RegisterServer<TInterface, TImplementation>(string name, int port) where TImplementation : TInterface
        {
            RegisterSingleton<TInterface, TImplementation>(name);
            // The server gets a factory rather than an instance, so the singleton is built only
            // when the server asks for it. The factory resolves by type alone, so it gets the
            // unnamed TInterface registration if one exists, which need not be the one registered
            // here by name.
            var server = new RemoteServer(typeof(TInterface), () => GetService(typeof(TInterface)), port);
            lock (_servers)
            {
                _servers.Add(server);
            }
        }

        /// <summary>
        /// Stops and forgets the servers of every manager, since the list is static.
        /// </summary>
        internal static void StopServers()
        {
            lock (_servers)
            {
                foreach (var server in _servers)
                {
                    server.Stop();
                }
                _servers.Clear();
            }
        }

        public void RegisterRemoteServer<TInterface, TImplementation>(string name, string host, int port) where TImplementation : TInterface
        {
            // Connects right away, so a failed connection throws from this call. The proxy is
            // registered as an instance of TInterface under the given name.
            RegisterInstance(name, RemoteProxy.Create<TInterface>(host, port));
        }

        public T GetService<T>()
        {
            var service = GetService(typeof(T));
            // The type test turns a null answer into default(T) instead of throwing.
            return service is T ? (T)service : default(T);
        }

        public object GetService(Type type)
        {
            Registration registration;
            lock (_registrations)
            {
                // Matches the exact type only, with no base-type or interface matching. The
                // unnamed registration wins; otherwise the first in the list with any name is
                // used, and re-registering moves an entry to the end of the list.
                registration = _registrations.FirstOrDefault(r => r.ServiceType == type && string.IsNullOrEmpty(r.Name))
                    ?? _registrations.FirstOrDefault(r => r.ServiceType == type);
            }
            return registration == null ? null : Resolve(registration);
        }

        // The services that initialization creates at once: those marked [InstantiateOnLoad] and those to initialize.
        internal IEnumerable<object> CreateServicesToLoad()
        {
            Registration[] registrations;
            lock (_registrations)
            {
                registrations = _registrations.ToArray();
            }
            var services = new List<object>();
            foreach (var registration in registrations)
            {
                // Instances are checked by their runtime type and singletons by their
                // implementation type; aliases have neither and are skipped.
                var type = registration.Instance != null ? registration.Instance.GetType() : registration.Implementation;
                if (type == null)
                {
                    continue;
                }
                if (type.IsDefined(typeof(InstantiateOnLoadAttribute), false) || typeof(IInitializable).IsAssignableFrom(type))
                {
                    // Builds these singletons now, in registration order. The Contains check keeps
                    // one object shared by several registrations from appearing twice.
                    var service = Resolve(registration);
                    if (service != null && !services.Contains(service))
                    {
                        services.Add(service);
                    }
                }
            }
            return services;
        }

        private void Add(Registration registration)
        {
            // A null name becomes empty, so that registration counts as the default.
            registration.Name = registration.Name ?? string.Empty;
            lock (_registrations)
            {
                // Registering the same type and name again replaces the earlier entry, along with
                // any instance it had built.
                _registrations.RemoveAll(r => r.ServiceType == registration.ServiceType && r.Name == registration.Name);
                _registrations.Add(registration);
            }
        }

        private object Resolve(Registration registration)
        {
            // Aliases resolve outside the registration's lock, through a fresh lookup of the
            // target type. A target that is not of the alias type gives null.
            if (registration.AliasTarget != null)
            {
                var target = GetService(registration.AliasTarget);
                return registration.ServiceType.IsInstanceOfType(target) ? target : null;
            }
            lock (registration.Lock)
            {
                if (registration.Instance != null || registration.Implementation == null)
                {
                    return registration.Instance;
                }
                // Monitor locks are re-entrant, so the same thread returning here means a
                // constructor needs, directly or indirectly, the service being built. Without this
                // check, that recursion would run until the stack overflows; any other thread
                // simply waits on the lock.
                if (registration.Creator == Thread.CurrentThread)
                {
                    throw new InvalidOperationException("Circular dependency while creating " + registration.Implementation.FullName);
                }
                registration.Creator = Thread.CurrentThread;
                try
                {
                    registration.Instance = Create(registration.Implementation);
                }
                finally
                {
                    // Cleared even when building throws, so a later request tries again instead of
                    // reporting a cycle.
                    registration.Creator = null;
                }
                return registration.Instance;
            }
        }

        private object Create(Type implementation)
        {
            // Uses the public constructor with the most parameters; on a tie, the one
            // GetConstructors lists first wins.
            var constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new InvalidOperationException(implementation.FullName + " has no public constructor");
            }
            // A parameter with no service resolved for it gets its declared default value if it
            // has one, and null otherwise.
            var arguments = constructor.GetParameters()
                .Select(p => GetService(p.ParameterType) ?? (p.HasDefaultValue ? p.DefaultValue : null))
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                // Unwraps the reflection wrapper, so the message names the type and the inner
                // exception is the constructor's own.
                throw new InvalidOperationException("Creating " + implementation.FullName + " failed", e.InnerException);
            }
        }
    }
}
