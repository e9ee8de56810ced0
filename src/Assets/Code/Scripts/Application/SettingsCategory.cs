/*
 * The three settings groups: quality, game and audio.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public enum SettingsCategory
    {
        Quality,
        Game,
        Audio
    }
}
