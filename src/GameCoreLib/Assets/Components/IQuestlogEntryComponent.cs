/*
 * Contract for a quest log entry, with settable active and done flags, a sort order and its text.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IQuestlogEntryComponent : IAssetComponent
    {
        bool Active { get; set; }

        bool Done { get; set; }

        int OrderId { get; }

        AssetRef<ITextComponent> Text { get; }
    }
}
