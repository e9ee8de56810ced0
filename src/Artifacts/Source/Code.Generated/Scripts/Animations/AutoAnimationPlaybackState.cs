/*
 * Four playback states, declared in order Loading, Ready, Playing, Done.
 */
namespace GalsaNia.Animations
{
    public enum AutoAnimationPlaybackState
    {
        Loading,
        Ready,
        Playing,
        Done
    }
}
