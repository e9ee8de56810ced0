using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.GameCoreLib.GameComponents
{
    // A change of the current contexts and character; the changes requested before it starts join it.
    public class ContextChangeJob : Job
    {
        private readonly List<IContextProvider> _contexts = new List<IContextProvider>();

        // Whether a context changes to one of another root, not only to a child or parent of the same.
        public bool IsMainContextChange { get; internal set; }

        internal string Tag { get; set; }

        internal IEnumerable<IContextProvider> Contexts
        {
            get { return _contexts; }
        }

        internal bool ChangesCharacter { get; private set; }

        internal IContextReciever Character { get; private set; }

        internal void AddContext(IContextProvider context)
        {
            _contexts.RemoveAll(c => c.Layer == context.Layer);
            _contexts.Add(context);
        }

        internal void SetCharacter(IContextReciever character)
        {
            ChangesCharacter = true;
            Character = character;
        }
    }
}
