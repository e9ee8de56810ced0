namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class ContextReciever : AssetComponent, IContextReciever
    {
        // A reciever is in the root contexts that its property "RootContexts" lists; one listing none is in all.
        public bool IsInRootContext(AssetRef<IContextProvider> rootContext)
        {
            var roots = GetList("RootContexts");
            return roots.Count == 0 || rootContext != null && roots.Contains(rootContext.AssetId);
        }

        // A reciever is in the contexts that its property "Contexts" lists; one listing none is in all.
        public bool IsInContext(AssetRef<IContextProvider> context)
        {
            var contexts = GetList("Contexts");
            return contexts.Count == 0 || context != null && contexts.Contains(context.AssetId);
        }
    }
}
