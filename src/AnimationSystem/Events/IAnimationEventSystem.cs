/*
 * Single-method contract taking an animation id, animator state info and an
 * IAnimationEventOutfitter.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events
{
    public interface IAnimationEventSystem
    {
        void CheckAnimationState(int animationId, AnimatorStateInfo info, IAnimationEventOutfitter animationOutfitter);
    }
}
