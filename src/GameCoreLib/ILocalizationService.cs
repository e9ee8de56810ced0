/*
 * Looks up localized strings by key with a fallback default, and reports missing keys.
 */
namespace GalsaNia.GameCoreLib
{
    public interface ILocalizationService
    {
        bool HasKey(string locaKey);

        string LocalizeString(string locaKey, string @default = null);

        string[][] GetMissingKeys();
    }
}
