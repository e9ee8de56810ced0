/*
 * Keeps assets in a dictionary keyed by id, and every access to it takes a lock on that
 * dictionary. Queries return list snapshots made under the lock. Component queries search each
 * asset in such a snapshot. Reset walks a snapshot, dropping temporary assets and reverting and
 * refreshing the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.GameCoreLib.Assets
{
    public class AssetPool
    {
        private readonly Dictionary<string, Asset> _assets = new Dictionary<string, Asset>();

        public void Add(Asset asset)
        {
            lock (_assets)
            {
                // An asset with an id already present replaces the earlier one.
                _assets[asset.Id] = asset;
            }
        }

        public Asset GetAssetById(string id)
        {
            Asset asset;
            lock (_assets)
            {
                // A null id yields null instead of the exception Dictionary throws for a null key.
                return id != null && _assets.TryGetValue(id, out asset) ? asset : null;
            }
        }

        public IEnumerable<Asset> GetAssets(Func<Asset, bool> filter = null)
        {
            lock (_assets)
            {
                // The filter runs under the lock. ToList makes the result independent of later
                // changes.
                return _assets.Values.Where(a => filter == null || filter(a)).ToList();
            }
        }

        public IEnumerable<T> GetComponents<T>() where T : class
        {
            return GetComponents<T>(null);
        }

        public IEnumerable<T> GetComponents<T>(Func<T, bool> filter) where T : class
        {
            return GetAssets().SelectMany(a => a.Components.OfType<T>()).Where(c => filter == null || filter(c)).ToList();
        }

        public T GetComponentById<T>(string id) where T : class
        {
            var asset = GetAssetById(id);
            return asset == null ? null : asset.GetComponent<T>();
        }

        // Brings every asset back to the values it was loaded with and forgets the temporary ones, as a new game starts.
        public void Reset()
        {
            // Iterating a snapshot lets temporary assets be removed inside the loop.
            foreach (var asset in GetAssets())
            {
                if (asset.IsTemporary)
                {
                    lock (_assets)
                    {
                        _assets.Remove(asset.Id);
                    }
                    continue;
                }
                asset.Properties.Revert();
                // Refreshing after the revert lets components see the loaded values again.
                asset.RefreshProperties();
            }
        }

        // An asset that the loaded packages don't hold, e.g. one a savegame names: it keeps the saved properties.
        public Asset CreateTemporaryAsset(string id)
        {
            // Through Add, it replaces any asset already holding this id.
            var asset = new Asset(id) { IsTemporary = true };
            Add(asset);
            return asset;
        }
    }
}
