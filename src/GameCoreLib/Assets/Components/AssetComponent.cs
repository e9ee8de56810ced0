/*
 * Base for components that read and write typed values as text in their owner asset's properties,
 * so a component holds no state besides its owner. Create finds a concrete subclass by simple
 * class name across all loaded assemblies and instantiates it. Owner must then be set before any
 * accessor runs, because every Get and Set goes through Owner.Properties. Typed getters parse with
 * the invariant culture and fall back to a default on a missing or unparsable value, and the
 * setters write the text form the getters read back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    // The base of the framework's components: all their state is kept in the owner's properties.
    public abstract class AssetComponent : IAssetComponent
    {
        public Asset Owner { get; internal set; }

        // The class of a component interface: its name without the leading I (IContextProvider: ContextProvider).
        public static string ClassName(Type componentInterface)
        {
            var name = componentInterface.Name;
            return componentInterface.IsInterface && name.StartsWith("I") ? name.Substring(1) : name;
        }

        public static AssetComponent Create(string className)
        {
            // Scans every type of every loaded assembly on each call and takes the first
            // non-abstract AssetComponent subclass with a matching simple name, so namespaces play
            // no part in the match.
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == className && typeof(AssetComponent).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                throw new ArgumentException("Unknown component type '" + className + "'");
            }
            // Needs a public parameterless constructor, and the new component's Owner is left
            // unset.
            return (AssetComponent)Activator.CreateInstance(type);
        }

        protected string Get(string name, string defaultValue = null)
        {
            // A removed or never-set property both yield defaultValue, because the indexer returns
            // null for either.
            return Owner.Properties[name] ?? defaultValue;
        }

        protected void Set(string name, string value)
        {
            Owner.Properties[name] = value;
        }

        protected bool GetBool(string name, bool defaultValue = false)
        {
            bool value;
            // bool.TryParse accepts true and false in any letter case, so "True" reads as true,
            // while a missing value fails to parse and gives the default.
            return bool.TryParse(Get(name), out value) ? value : defaultValue;
        }

        protected void SetBool(string name, bool value)
        {
            // Writes the lowercase text that GetBool reads back.
            Set(name, value ? "true" : "false");
        }

        protected int GetInt(string name, int defaultValue = 0)
        {
            int value;
            // Integer style allows surrounding whitespace and a sign, so " -42 " gives -42, while
            // "4.2" or a missing value gives the default.
            return int.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        protected float GetFloat(string name, float defaultValue = 0f)
        {
            float value;
            return float.TryParse(Get(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        protected void SetFloat(string name, float value)
        {
            // Round-trip format keeps the exact float, so GetFloat returns the same value; for
            // example, 0.1f is written as 0.1.
            Set(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        protected T GetEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            // Names match ignoring case, and Enum.TryParse also accepts numeric text, so "2" gives
            // the value 2.
            return Enum.TryParse(Get(name), true, out value) ? value : defaultValue;
        }

        protected AssetRef<T> GetRef<T>(string name) where T : class
        {
            // Never returns null: a missing property gives a reference with an empty id, whose
            // Asset and Component resolve to null.
            return new AssetRef<T>(Get(name, string.Empty));
        }

        protected IEnumerable<AssetRef<T>> GetRefs<T>(string name) where T : class
        {
            // Materialized into a list, so the references are built once from the property's value
            // at the time of the call.
            return GetList(name).Select(id => new AssetRef<T>(id)).ToList();
        }

        protected List<string> GetList(string name)
        {
            // Splits on commas, drops empty entries and trims each item, so "a, b,,c" gives a, b
            // and c, and a missing property gives an empty list.
            return Get(name, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        public override string ToString()
        {
            // Works without an owner by printing a dash in place of the id, for example
            // ContextProvider(-).
            return GetType().Name + "(" + (Owner == null ? "-" : Owner.Id) + ")";
        }
    }
}
