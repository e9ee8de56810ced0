/*
 * Declares no members, so it serves only as a type.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem
{
    public interface IAudioListenerControl
    {
    }
}
