/*
 * Callback type taking an AnimationClip, passed to LoadAnimationAsync as onComplete.
 */
using UnityEngine;

namespace GalsaNia.Animations
{
    public delegate void AnimationLoadedCallback(AnimationClip clip);
}
