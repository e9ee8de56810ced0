/*
 * An asset component exposing text content. TextComponent returns it localized when a localization
 * service exists.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ITextComponent : IAssetComponent
    {
        string Content { get; }
    }
}
