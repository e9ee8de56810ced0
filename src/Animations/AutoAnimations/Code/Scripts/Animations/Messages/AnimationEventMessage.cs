/*
 * Message that carries an animation event together with the outfitter passed with it, so a
 * receiver gets both from one object; the sender goes to the MessageBase constructor.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events
{
    public class AnimationEventMessage : MessageBase
    {
        public readonly IAnimationEventOutfitter AnimationEventOutfitter;
        public readonly AnimationEvent AnimationEvent;

        public AnimationEventMessage(object sender, AnimationEvent animationEvent, IAnimationEventOutfitter animationOutfitter) : base(sender)
        {
            this.AnimationEvent = animationEvent;
            this.AnimationEventOutfitter = animationOutfitter;
        }
    }
}
