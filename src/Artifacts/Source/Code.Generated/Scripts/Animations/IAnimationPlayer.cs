/*
 * Contract exposing current and pending AutoAnimationPlaybackItems, an input-required flag and a
 * settable blend factor, with calls to enqueue, clear pending, complete current, force an update
 * and report a state name.
 */
namespace GalsaNia.Animations
{
    public interface IAnimationPlayer
    {
        AutoAnimationPlaybackItem CurrentAnimation { get; }

        AutoAnimationPlaybackItem PendingAnimation { get; }

        bool InputRequired { get; }

        float SpecialBlendFactor { get; set; }

        void Enqueue(AutoAnimationPlaybackItem anim);

        void ClearPendingAnimations();

        void CompleteCurrentAnimation();

        void ForceUpdate();

        void CurrentAnimationStateNameChanged(string stateName);
    }
}
