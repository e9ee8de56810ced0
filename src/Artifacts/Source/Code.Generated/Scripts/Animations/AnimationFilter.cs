/*
 * Picks one animation config at random, weighted by each config's Chance. It sums the chances,
 * draws a float between zero and that sum, then walks the list again, subtracting chances until
 * the draw reaches zero or below; for chances 1 and 3 a draw of 2.5 falls to 1.5 and then to -1.5,
 * so the second config is chosen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Animations
{
    using GalsaNia.GameCoreLib.Attributes;
    using GalsaNia.Animations.Config;

    [InstantiateOnLoad]
    public class AnimationFilter : IAutoAnimationFilter
    {
        public AutoAnimationAnimConfig FilterAnimations(AutoAnimationController sender, IEnumerable<AutoAnimationAnimConfig> animations)
        {
            float sumChance = 0f;

            foreach(var anim in animations)
            {
                sumChance += anim.Chance;
            }
            
            float rngChance = Random.Range(0f, sumChance);
            
            // An empty list or all-zero chances give a sum of 0, so the draw is 0 and no animation
            // is chosen.
            if(rngChance == 0f)
            {
                return null;
            }

            foreach(var anim in animations)
            {
                rngChance -= anim.Chance;
                
                if(rngChance <= 0f)
                {
                    return anim;
                }
            }
            
            return null;
        }
    }
}
