/*
 * Contract for a diary entry with a settable active flag and its text.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IDiaryEntryComponent : IAssetComponent
    {
        bool Active { get; set; }

        AssetRef<ITextComponent> Text { get; }
    }
}
