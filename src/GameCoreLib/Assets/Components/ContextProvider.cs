/*
 * Describes a context from its owner's properties: a layer, an optional parent reference, a
 * resource suffix and player movement flags. It walks the parent chain to find the root.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class ContextProvider : AssetComponent, IContextProvider
    {
        public string Layer
        {
            get { return Get("Layer", string.Empty); }
        }

        public AssetRef<IContextProvider> Parent
        {
            // Null rather than an empty reference when no parent is set, which is what lets
            // RootContext's loop stop.
            get { return string.IsNullOrEmpty(Get("Parent")) ? null : GetRef<IContextProvider>("Parent"); }
        }

        // The outermost context above this one, this one itself if it has no parent.
        public AssetRef<IContextProvider> RootContext
        {
            get
            {
                IContextProvider context = this;
                // Stops at a parent that is unset or doesn't resolve to an IContextProvider and
                // keeps the last resolved context; for example, A with parent B whose parent id is
                // unknown gives B.
                while (context.Parent != null && context.Parent.Component != null)
                {
                    context = context.Parent.Component;
                }
                // Returns a new reference built from the found context's owner id.
                return new AssetRef<IContextProvider>(context.Owner.Id);
            }
        }

        public string AdditionalResourcePostfix
        {
            get { return Get("AdditionalResourcePostfix", string.Empty); }
        }

        public bool PlayerRunning
        {
            get { return GetBool("PlayerRunning"); }
        }

        public bool PlayerSneaking
        {
            get { return GetBool("PlayerSneaking"); }
        }
    }
}
