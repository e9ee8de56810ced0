/*
 * Contract receiving an AutoAnimationPlaybackItem through two calls, one at start, one when done.
 */
namespace GalsaNia.Animations
{
    public interface IAnimationPlaybackContext
    {
        void AnimationStarted(AutoAnimationPlaybackItem item);

        void AnimationDone(AutoAnimationPlaybackItem item);
    }
}
