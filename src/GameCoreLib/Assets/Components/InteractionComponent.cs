/*
 * Answers every interaction query by re-reading and re-splitting the owner's properties on each
 * call, so results follow later property changes.
 */
using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class InteractionComponent : AssetComponent, IInteractionComponent
    {
        // The property "Interactions" lists the modes; "Interaction.<mode>.Duration" and ".Text" describe one.
        public IEnumerable<string> GetInteractionModes()
        {
            return GetList("Interactions");
        }

        public int GetInteractionIndex(string mode)
        {
            // Returns the mode's zero-based position in the list, or -1 when it isn't listed; for
            // example, for "talk, look" the mode look gives 1.
            return GetList("Interactions").IndexOf(mode);
        }

        public float GetInteractionDuration(string mode)
        {
            // Returns 0 when the duration is missing or not a float in invariant format.
            return GetFloat("Interaction." + mode + ".Duration");
        }

        public AssetRef<ITextComponent> GetInteractionText(string mode)
        {
            return GetRef<ITextComponent>("Interaction." + mode + ".Text");
        }

        /// <summary>
        /// Counts modes after empty entries are dropped, so a property holding only commas means no
        /// interactions.
        /// </summary>
        public bool HasInteractions()
        {
            return GetList("Interactions").Count > 0;
        }
    }
}
