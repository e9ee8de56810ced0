/*
 * Supplies spoken text, localized when a localization service is registered, along with a
 * reference to its speaker and a test for a listed type.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class SpokenTextComponent : AssetComponent, ISpokenTextComponent
    {
        // The text in the current language; the property "Content" is the text's default.
        public string Content
        {
            get
            {
                var localization = ServiceLocator.GetService<ILocalizationService>();
                var text = Get("Content", string.Empty);
                // The asset id is the lookup key, with the stored text passed alongside it;
                // without a service, the stored text is returned unchanged.
                return localization == null ? text : localization.LocalizeString(Owner.Id, text);
            }
        }

        public AssetRef<ISpeakerComponent> Speaker
        {
            get { return GetRef<ISpeakerComponent>("Speaker"); }
        }

        public bool HasType(string type)
        {
            // Case-sensitive exact match against the trimmed, comma-separated Types list.
            return GetList("Types").Contains(type);
        }
    }
}
