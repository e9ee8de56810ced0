/*
 * Two message-bus payloads announce the start and the stop of an animation for a named actor. The
 * start message keeps the playback item and copies its config's id and name, while the stop
 * message receives id and name as plain values, so receivers can pair the two messages by
 * AnimationId.
 */
using UnityEngine;
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.Animations
{
    using GalsaNia.Animations.Config;

    public class AnimationStartedMessage : MessageBase
    {
        public readonly AutoAnimationPlaybackItem Playback;
        public readonly int AnimationId;
        public readonly string AnimationName;
        public readonly string ActorName;
        
        public AnimationStartedMessage(object sender, AutoAnimationPlaybackItem playback, string actorName)
            : base(sender)
        {
            this.Playback = playback;
            // Reading Config here means playback and its Config must be non-null, or construction
            // throws.
            this.AnimationId = playback.Config.Id;
            this.AnimationName = playback.Config.Name;
            this.ActorName = actorName;
        }
    }
    
    public class AnimationStoppedMessage : MessageBase
    {
        public readonly int AnimationId;
        public readonly string AnimationName;
        public readonly string ActorName;
        
        public AnimationStoppedMessage(object sender, int animationId, string animationName, string actorName)
            : base(sender)
        {
            this.AnimationId = animationId;
            this.AnimationName = animationName;
            this.ActorName = actorName;
        }
    }
}
