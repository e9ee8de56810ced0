/*
 * Plays config A through the base playback item and, at construction, also fetches config B's clip
 * from the resource provider into BlendClip.
 */
using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    public class AutoAnimationBlendPlaybackItem : AutoAnimationPlaybackItem
    {
        public AnimationClip BlendClip { get; set; }
        
        public AutoAnimationBlendPlaybackItem(AutoAnimationAnimConfig configA, AutoAnimationAnimConfig configB, IAnimationPlaybackContext context, IAnimationResourceProvider provider, AnimationCompleteCallback callback)
            : base(configA, context, provider, callback)
        {
            this.BlendClip = provider.GetAnimation(configB);
        }
    }
}
