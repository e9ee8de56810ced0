/*
 * Contract for a dialog topic's index and a reference to its current text.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IDialogTopicComponent : IAssetComponent
    {
        int Index { get; }

        AssetRef<ITextComponent> CurrentText { get; }
    }
}
