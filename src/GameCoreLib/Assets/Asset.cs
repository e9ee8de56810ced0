/*
 * Holds an asset's id, its property table and an ordered list of components. Lookups by type
 * return the first match in insertion order, or null. AddComponent sets the asset as Owner on
 * AssetComponent instances. GetOrCreateComponent creates a missing component by class name through
 * AssetComponent and attaches it the same way. RefreshProperties asks each refreshable component
 * to refresh.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Assets
{
    // A logic asset: an id, one table of properties and the components that read and write them.
    public class Asset
    {
        private readonly List<IAssetComponent> _components = new List<IAssetComponent>();

        public Asset(string id)
        {
            Id = id;
            // The property table receives this asset, which is passed in before any components
            // exist.
            Properties = new AssetProperties(this);
            // Logic refers to a component by the asset's own id.
            Logic = new AssetRef<ILogicComponent>(id);
        }

        public string Id { get; private set; }

        public AssetProperties Properties { get; private set; }

        public AssetRef<ILogicComponent> Logic { get; private set; }

        public bool IsTemporary { get; internal set; }

        // The package file the asset was loaded from.
        public string SourceFile { get; internal set; }

        public IEnumerable<IAssetComponent> Components
        {
            get { return _components; }
        }

        public T GetComponent<T>() where T : class
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public bool HasComponent<T>() where T : class
        {
            return _components.OfType<T>().Any();
        }

        public T GetOrCreateComponent<T>() where T : class
        {
            var component = GetComponent<T>();
            if (component == null)
            {
                component = (T)(object)AssetComponent.Create(AssetComponent.ClassName(typeof(T)));
                AddComponent((IAssetComponent)component);
            }
            return component;
        }

        public void AddComponent(IAssetComponent component)
        {
            var attached = component as AssetComponent;
            if (attached != null)
            {
                attached.Owner = this;
            }
            // No duplicate check: adding the same component twice lists it twice.
            _components.Add(component);
        }

        public void RefreshProperties()
        {
            foreach (var component in _components.OfType<IRefreshable>())
            {
                component.Refresh();
            }
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
