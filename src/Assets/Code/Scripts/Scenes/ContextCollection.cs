/*
 * Holds one context provider per layer, keyed by the provider's Layer. ContextIds yields each
 * provider's asset id and then those of its ancestors, found through Parent.Component.
 * GetMainContextId returns the topmost ancestor's id for a layer, and Compare checks whether two
 * collections hold the same provider on a layer.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Util;
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes
{
    public class ContextCollection : Dictionary<string, IContextProvider>
    {
        public void AddContext(IContextProvider provider)
        {
            // A provider with a layer that is already present replaces the old entry.
            this[provider.Layer] = provider;
        }
        public IEnumerable<string> ContextIds
        {
            get
            {
                foreach (var context in this.Values)
                {
                    foreach (var id in GetParentContextIds(context))
                    {
                        yield return id;
                    }
                }
            }
        }
        private IEnumerable<string> GetParentContextIds(IContextProvider provider)
        {
            yield return provider.GetAssetId();
            if ((provider.Parent != null) && (provider.Parent.Component != null))
            {
                foreach (var parentId in GetParentContextIds(provider.Parent.Component))
                {
                    yield return parentId;
                }
            }
        }

        public string GetMainContextId(string layer)
        {
            // A missing layer gives an empty string instead of an exception.
            if (!this.ContainsKey(layer))
            {
                return string.Empty;
            }
            var it = this[layer];
            while ((it.Parent != null) && (it.Parent.Component != null))
            {
                it = it.Parent.Component;
            }
            return it.GetAssetId();
        }

        /// <summary>
        /// Two collections that both lack the layer count as equal; otherwise the providers are
        /// compared with ==.
        /// </summary>
        public bool Compare(string layer, ContextCollection other)
        {
            if (!this.ContainsKey(layer))
            {
                if (!other.ContainsKey(layer)) { return true; }
                return false;
            }
            if (!other.ContainsKey(layer))
            {
                return false;
            }
            return this[layer] == other[layer];
        }

        /// <summary>
        /// Shallow copy: the new dictionary holds the same provider instances.
        /// </summary>
        internal ContextCollection Copy()
        {
            var copy = new ContextCollection();
            foreach (var entry in this)
            {
                copy.Add(entry.Key, entry.Value);
            }
            return copy;
        }
    }
}
