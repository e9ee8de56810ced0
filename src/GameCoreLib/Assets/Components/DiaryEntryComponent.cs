/*
 * Keeps a diary entry's active flag in the owner's properties, false until set, and refers to its
 * text asset by id.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class DiaryEntryComponent : AssetComponent, IDiaryEntryComponent
    {
        public bool Active
        {
            get { return GetBool("Active"); }
            set { SetBool("Active", value); }
        }

        public AssetRef<ITextComponent> Text
        {
            get { return GetRef<ITextComponent>("Text"); }
        }
    }
}
