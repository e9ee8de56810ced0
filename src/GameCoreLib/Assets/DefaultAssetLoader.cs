/*
 * Loads every package listed in the manifest into the asset pool as one job. Each package file is
 * parsed in its own background task into assets with their properties and components, and an asset
 * that declares no logic component gets one. A later main-thread task marks the gathered
 * properties as loaded, adds the assets to the pool and publishes AllAssetsLoadedMessage.
 * SetManifest must be called before LoadAllPackages.
 */
using System.Collections.Generic;
using System.IO;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.StateChart.Engine;

namespace GalsaNia.GameCoreLib.Assets
{
    // Reads the manifest's packages into the asset pool:
    // <package name="core"><asset id="…"><component type="ContextProvider"/><property name="Layer">location</property></asset></package>
    public class DefaultAssetLoader : IAssetLoader
    {
        private readonly AssetPool _pool;
        private readonly IMessageBus _bus;
        private readonly IDataBindingFactory _bindingFactory;
        /// <summary>
        /// Set by SetManifest; LoadAllPackages reads its Packages and uses each entry's value as
        /// the package file path.
        /// </summary>
        private AssetManifest _manifest;

        public DefaultAssetLoader(AssetPool pool, IMessageBus bus, IDataBindingFactory bindingFactory)
        {
            _pool = pool;
            _bus = bus;
            _bindingFactory = bindingFactory;
        }

        public void SetManifest(AssetManifest manifest)
        {
            _manifest = manifest;
        }

        // Reads the packages on a worker thread, then adds their assets to the pool on the main thread.
        public IAsyncOp LoadAllPackages()
        {
            // Shared by all background tasks, so every AddRange takes a lock on it because several
            // packages may finish at once.
            var loaded = new List<Asset>();
            var job = ServiceLocator.GetService<IJobSystem>().CreateJob<Job>("LoadAllPackages");
            foreach (var package in _manifest.Packages)
            {
                // Each task's closure captures its own file path.
                var file = package.Value;
                job.AddBackgroundTask(0, () =>
                {
                    var assets = ReadPackage(file);
                    lock (loaded)
                    {
                        loaded.AddRange(assets);
                    }
                });
            }
            job.AddMainTask(1, () =>
            {
                foreach (var asset in loaded)
                {
                    // The values just read become the loaded state of the properties before the
                    // asset enters the pool.
                    asset.Properties.MarkLoaded();
                    _pool.Add(asset);
                }
                Logger.Log("Loaded " + loaded.Count + " assets");
                _bus.Publish(new AllAssetsLoadedMessage(this));
            });
            return job;
        }

        /// <summary>
        /// Virtual so a subclass can supply the package stream from elsewhere; the default opens
        /// the path as a file.
        /// </summary>
        protected virtual Stream OpenPackage(string file)
        {
            return File.OpenRead(file);
        }

        private List<Asset> ReadPackage(string file)
        {
            var assets = new List<Asset>();
            using (var stream = OpenPackage(file))
            {
                foreach (var node in new XmlHelper(stream).GetChildNodesOnly("asset"))
                {
                    // An asset node without an id attribute gets the empty string as its id.
                    var asset = new Asset(node.GetAttribute("id", string.Empty)) { SourceFile = file };
                    foreach (var property in node.GetChildNodesOnly("property"))
                    {
                        // A repeated property name keeps the last value read.
                        asset.Properties[property.GetAttribute("name", string.Empty)] = property.GetText();
                    }
                    foreach (var component in node.GetChildNodesOnly("component"))
                    {
                        asset.AddComponent(AssetComponent.Create(component.GetAttribute("type", string.Empty)));
                    }
                    // Ensures every loaded asset has a logic component, which other components
                    // reach through Owner.Logic.Component.
                    if (!asset.HasComponent<ILogicComponent>())
                    {
                        asset.AddComponent(new LogicComponent());
                    }
                    assets.Add(asset);
                }
            }
            return assets;
        }
    }
}
