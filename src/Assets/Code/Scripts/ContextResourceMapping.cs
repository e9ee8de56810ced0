/*
 * Works out which resource packages the current or given contexts need. It combines the
 * per-location scene dependencies read from an XML file with the mapping asset, loading each one
 * lazily on first use. The results are lazy sequences, so the loading and the context queries
 * happen only when a caller enumerates them, and duplicate names are not removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;

using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
	public class ContextResourceMapping : IContextResourceMapping
	{
        private IResourcePackageManager _resources;
        private ContextResourceConfig _config;
        private SceneDependencies _sceneDependencies;

        public ContextResourceMapping(IResourcePackageManager resources)
        {
            this._resources = resources;
        }

        /// <summary>
        /// Loaded on first access from the global asset "context_mapping" and cached afterwards.
        /// </summary>
        private ContextResourceConfig Config
        {
            get
            {
                if (_config == null)
                {
                    _config = _resources.GetGlobalAsset<ContextResourceConfig>("context_mapping");
                }
                return _config;
            }
        }

        /// <summary>
        /// Built and read from dependencies.xml under the game data path on first access, then
        /// cached.
        /// </summary>
        private SceneDependencies Dependencies
        {
            get
            {
                if (_sceneDependencies == null)
                {
                    _sceneDependencies = new SceneDependencies();
                    _sceneDependencies.FromXml(Path.Combine(PathUtil.GetGameDataPath(), "dependencies.xml"));
                }
                return _sceneDependencies;
            }
        }

        /// <summary>
        /// Replaces the current location-layer contexts with locationContextId and keeps every
        /// other layer. The result therefore describes the package set after moving to that
        /// location.
        /// </summary>
        public IEnumerable<string> GetRequiredPackagesForLocation(string locationContextId)
        {
            var contexts = ServiceLocator.GetService<IGameControl>().CurrentContexts;
            var otherContextIds = contexts.Where(c => c.Layer != "location").Select(c => c.Owner.Id);
            return Config.GetRequiredPackagesByContextIds(new[]{ locationContextId }.Concat(otherContextIds).ToArray());
        }

        /// <summary>
        /// Uses the mapping asset only; scene dependencies are not consulted here.
        /// </summary>
        public IEnumerable<string> GetRequiredPackages()
        {
            var contextIds = ServiceLocator.GetService<IGameControl>().CurrentContexts.Select(c => c.Owner.Id);
            return Config.GetRequiredPackagesByContextIds(contextIds.ToArray());
        }

        /// <summary>
        /// Yields the scene-dependency packages of each id first, then the mapping-asset matches,
        /// so one package can appear more than once.
        /// </summary>
        public virtual IEnumerable<string> GetRequiredPackagesForContextIds(string[] contextIds)
        {
            // 1) check scene dependencies

            if (Dependencies != null)
            {
                foreach (var id in contextIds)
                {
                    foreach (var package in Dependencies.GetRequiredPackagesForLocation(id))
                    {
                        yield return package;
                    }
                }
            }

            // 2) check config

            foreach (var package in Config.GetRequiredPackagesByContextIds(contextIds))
            {
                yield return package;
            }
        }
	}
}
