/*
 * Keeps a quest log entry's active and done flags in the owner's properties, both false until set,
 * with an order of 0 by default and its text by reference.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class QuestlogEntryComponent : AssetComponent, IQuestlogEntryComponent
    {
        public bool Active
        {
            get { return GetBool("Active"); }
            set { SetBool("Active", value); }
        }

        public bool Done
        {
            get { return GetBool("Done"); }
            set { SetBool("Done", value); }
        }

        public int OrderId
        {
            // Entries without an OrderId all read 0, so they share one place in any ordering by
            // it.
            get { return GetInt("OrderId"); }
        }

        public AssetRef<ITextComponent> Text
        {
            get { return GetRef<ITextComponent>("Text"); }
        }
    }
}
