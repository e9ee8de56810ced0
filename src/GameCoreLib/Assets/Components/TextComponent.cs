namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class TextComponent : AssetComponent, ITextComponent
    {
        // The text in the current language; the property "Content" is the text's default.
        public string Content
        {
            get
            {
                var localization = ServiceLocator.GetService<ILocalizationService>();
                var text = Get("Content", string.Empty);
                return localization == null ? text : localization.LocalizeString(Owner.Id, text);
            }
        }
    }
}
