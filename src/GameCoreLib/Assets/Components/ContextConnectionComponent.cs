/*
 * Reads a context's connections from the owner's properties. Connections builds one private
 * Connection view per listed name. Each view reads its values through the component's protected
 * accessors under its own name prefix on every access, so it follows later property changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class ContextConnectionComponent : AssetComponent, IContextConnectionComponent
    {
        public bool IsActive
        {
            // Active unless the property is present and parses as false.
            get { return GetBool("IsActive", true); }
        }

        // The property "Connections" lists the connection names; "Connection.<name>.From", ".To", ".Enabled", ".Passable" describe one.
        public IEnumerable<IContextConnection> Connections
        {
            // Builds a fresh list on every read; a name listed twice gives two views over the same
            // properties.
            get { return GetList("Connections").Select(n => (IContextConnection)new Connection(this, n)).ToList(); }
        }

        private class Connection : IContextConnection
        {
            private readonly ContextConnectionComponent _owner;
            private readonly string _prefix;

            public Connection(ContextConnectionComponent owner, string name)
            {
                _owner = owner;
                // For example, the name door gives keys such as Connection.door.From and
                // Connection.door.Passable.
                _prefix = "Connection." + name + ".";
            }

            public AssetRef<IContextProvider> From
            {
                get { return _owner.GetRef<IContextProvider>(_prefix + "From"); }
            }

            public AssetRef<IContextProvider> To
            {
                get { return _owner.GetRef<IContextProvider>(_prefix + "To"); }
            }

            public bool Enabled
            {
                // Enabled and Passable both default to true when missing or unparsable.
                get { return _owner.GetBool(_prefix + "Enabled", true); }
            }

            public bool Passable
            {
                get { return _owner.GetBool(_prefix + "Passable", true); }
            }
        }
    }
}
