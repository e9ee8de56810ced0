/*
 * Builds the game core: Create wires a service manager, a job system and a message bus, makes the
 * manager the global ServiceLocator.Instance, registers the core services and lets plugins add
 * theirs. Initialize creates the services on the calling thread, then a background thread starts
 * each IInitializable once it may and polls until all are initialized, reporting through an
 * InitializationOp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Serialization;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.GameCoreLib
{
    public class GameCoreRoot
    {
        private readonly ServiceManager _services = new ServiceManager();
        private readonly JobSystem _jobs = new JobSystem();

        /// <summary>
        /// Private, so a root only comes from Create.
        /// </summary>
        private GameCoreRoot()
        {
        }

        public static GameCoreRoot Create(params IPluginRoot[] plugins)
        {
            var root = new GameCoreRoot();
            var bus = new MessageBus(root._jobs);
            ServiceManager.StopServers();
            // Set before any registration; from here on the loop of any older root sees itself
            // replaced and exits.
            ServiceLocator.Instance = root._services;
            root._services.RegisterInstance<IServiceManager>(root._services);
            root._services.RegisterInstance<IMessageBus>(bus);
            root._services.RegisterInstance<IRemoteMessageBus>(bus);
            root._services.RegisterInstance<IJobSystem>(root._jobs);
            root._services.RegisterSingleton<AssetPool, AssetPool>(string.Empty);
            root._services.RegisterSingleton<ActionSequencePlayer, ActionSequencePlayer>(string.Empty);
            root._services.RegisterSingleton<IQTESystem, DefaultQTESystem>(string.Empty);
            root._services.RegisterSingleton<IDialogSystem, DefaultDialogSystem>(string.Empty);
            root._services.RegisterSingleton<StateChart.Engine.IDataBindingFactory, StateChart.Engine.DataBindingFactory>(string.Empty);
            root._services.RegisterSingleton<AssetSerializer, AssetSerializer>(string.Empty);
            root._services.RegisterAlias<IXmlAssetSerializer, AssetSerializer>(string.Empty);
            root._services.RegisterAlias<IAssetModificationsSerializer, AssetSerializer>(string.Empty);
            root._services.RegisterAlias<IAssetSerializer, AssetSerializer>(string.Empty);
            // Plugins run last, in the given order, so they find the core services already
            // registered.
            foreach (var plugin in plugins)
            {
                plugin.Configure(root._services);
            }
            return root;
        }

        // Creates the services to load on the calling (main) thread, then initializes them on a worker thread,
        // each once it may, until all report that they are initialized.
        public IAsyncOp Initialize()
        {
            var op = new InitializationOp();
            List<IInitializable> initializables;
            try
            {
                // Optional and not registered by the core; without one, nothing here drives
                // _jobs.Update.
                var updates = _services.GetService<IUpdateProvider>();
                if (updates != null)
                {
                    updates.RegisterUpdate(_jobs.Update, UpdateType.Default);
                }
                // Only created services that implement IInitializable take part in the background
                // step.
                initializables = _services.CreateServicesToLoad().OfType<IInitializable>().ToList();
            }
            catch (Exception e)
            {
                // A failure while creating services ends the op at once, with Exception set and no
                // thread started.
                op.Exception = e;
                op.IsDone = true;
                return op;
            }
            var thread = new Thread(() => InitializeAll(initializables, op, _services, _jobs));
            thread.IsBackground = true;
            thread.Name = "GameCoreRoot.Initialize";
            thread.Start();
            return op;
        }

        private static void InitializeAll(List<IInitializable> services, InitializationOp op, ServiceManager root, JobSystem jobs)
        {
            var started = new HashSet<IInitializable>();
            try
            {
                // a root that another one replaced stops initializing its services
                while (ServiceLocator.Instance == root)
                {
                    // ToList snapshots this pass, so a service whose MayInitialize turns true
                    // meanwhile waits for the next pass.
                    foreach (var service in services.Where(s => !started.Contains(s) && s.MayInitialize).ToList())
                    {
                        started.Add(service);
                        Logger.Log("Initializing " + service.GetType().Name);
                        // Holding InitializationLock keeps each Initialize from overlapping other
                        // code that takes the same lock.
                        lock (jobs.InitializationLock)
                        {
                            service.Initialize();
                        }
                    }
                    var initialized = services.Count(s => s.IsInitialized);
                    // Example: 3 of 4 initialized gives 0.75; an empty list gives 1 and ends at
                    // once.
                    op.Progress = services.Count == 0 ? 1f : (float)initialized / services.Count;
                    if (initialized == services.Count)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                // A replaced root returns here without setting IsDone.
                if (ServiceLocator.Instance != root)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // An exception from any Initialize stops the whole loop; the op finishes with it
                // set.
                op.Exception = e;
            }
            op.IsDone = true;
        }
    }
}
