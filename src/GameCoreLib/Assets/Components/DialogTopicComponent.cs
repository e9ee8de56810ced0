/*
 * Reads a dialog topic's integer index, 0 when missing, and a reference to its current text from
 * the owner's properties.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class DialogTopicComponent : AssetComponent, IDialogTopicComponent
    {
        public int Index
        {
            get { return GetInt("Index"); }
        }

        public AssetRef<ITextComponent> CurrentText
        {
            get { return GetRef<ITextComponent>("CurrentText"); }
        }
    }
}
