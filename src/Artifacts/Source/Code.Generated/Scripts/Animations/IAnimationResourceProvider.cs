/*
 * Contract resolving an AutoAnimationAnimConfig: checking it exists, getting its clip directly or
 * through an AnimationLoadedCallback, and getting its audio clip.
 */
using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    public interface IAnimationResourceProvider
    {
        bool HasAnimation(AutoAnimationAnimConfig animation);

        AnimationClip GetAnimation(AutoAnimationAnimConfig animation);

        void LoadAnimationAsync(AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete);

        AudioClip GetAudio(AutoAnimationAnimConfig animation);
    }
}
