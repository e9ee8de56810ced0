/*
 * Callback type taking an AnimationResult, accepted as PlayAnimation's optional onComplete.
 */
namespace GalsaNia.Animations
{
    public delegate void AnimationCompleteCallback(AnimationResult result);
}
