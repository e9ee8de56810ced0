using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.GameCoreLib.Assets
{
    // The properties of an asset by name. What differs from the values the asset was loaded with is its modification.
    public class AssetProperties : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _loaded = new Dictionary<string, string>();

        public AssetProperties(Asset owner)
        {
            Owner = owner;
        }

        public Asset Owner { get; private set; }

        public string this[string name]
        {
            get
            {
                string value;
                lock (_values)
                {
                    return _values.TryGetValue(name, out value) ? value : null;
                }
            }
            set
            {
                lock (_values)
                {
                    if (value == null)
                    {
                        _values.Remove(name);
                    }
                    else
                    {
                        _values[name] = value;
                    }
                }
            }
        }

        public bool Has(string name)
        {
            lock (_values)
            {
                return _values.ContainsKey(name);
            }
        }

        public void Remove(string name)
        {
            this[name] = null;
        }

        public bool IsModified(string name)
        {
            string loaded;
            lock (_values)
            {
                return _loaded.TryGetValue(name, out loaded) ? this[name] != loaded : Has(name);
            }
        }

        // The properties that differ from the loaded ones, an empty value standing for a removed one.
        public AssetProperties GetModifications()
        {
            var modifications = new AssetProperties(Owner);
            lock (_values)
            {
                foreach (var name in _values.Keys.Union(_loaded.Keys).Where(IsModified))
                {
                    modifications[name] = this[name] ?? string.Empty;
                }
            }
            return modifications;
        }

        // Goes back to the values the asset was loaded with.
        internal void Revert()
        {
            lock (_values)
            {
                _values.Clear();
                foreach (var value in _loaded)
                {
                    _values[value.Key] = value.Value;
                }
            }
        }

        // Takes the current values as the ones the asset was loaded with.
        internal void MarkLoaded()
        {
            lock (_values)
            {
                _loaded.Clear();
                foreach (var value in _values)
                {
                    _loaded[value.Key] = value.Value;
                }
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            lock (_values)
            {
                return _values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // One "name=value" line a property, as a debug snapshot dumps the game state.
        public override string ToString()
        {
            return string.Join("\n", this.Select(p => p.Key + "=" + p.Value));
        }
    }
}
