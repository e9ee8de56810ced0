/*
 * Contract to fetch a named origin position and rotation, and to play a named animation,
 * optionally immediately, with a completion callback.
 */
using UnityEngine;

namespace GalsaNia.Animations
{
    public interface IAnimationProvider
    {
        bool GetAnimationOrigin(string name, out Vector3 pos, out Quaternion rot);

        void PlayAnimation(string animationName, AnimationCompleteCallback onComplete = null, bool immediately = false);
    }
}
