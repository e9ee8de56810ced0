/*
 * Holds no translations of its own: HasKey and LocalizeString are virtual so a subclass can supply
 * real lookups, while the base keeps its table of requested keys. Every read and write of that
 * table takes a lock on it.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.GameCoreLib
{
    // Answers with the default text and keeps the keys it was asked for and didn't know, with their defaults.
    public class DefaultLocalizationService : ILocalizationService
    {
        protected readonly IMessageBus _bus;
        protected readonly IJobSystem _jobs;
        protected readonly AssetPool _pool;
        private readonly Dictionary<string, string> _missingKeys = new Dictionary<string, string>();

        public DefaultLocalizationService(IMessageBus bus, IJobSystem jobs, AssetPool pool)
        {
            _bus = bus;
            _jobs = jobs;
            _pool = pool;
        }

        public virtual bool HasKey(string locaKey)
        {
            return false;
        }

        public virtual string LocalizeString(string locaKey, string @default = null)
        {
            if (locaKey == null)
            {
                return @default;
            }
            lock (_missingKeys)
            {
                // A key asked for again overwrites its earlier default; a null key is never
                // recorded.
                _missingKeys[locaKey] = @default;
            }
            // With no default the key itself comes back, so LocalizeString("menu.start") returns
            // "menu.start".
            return @default ?? locaKey;
        }

        public string[][] GetMissingKeys()
        {
            lock (_missingKeys)
            {
                // Each entry becomes a two-element array of key and default, built under the lock
                // as a copy.
                return _missingKeys.Select(k => new[] { k.Key, k.Value }).ToArray();
            }
        }
    }
}
