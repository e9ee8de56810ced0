/*
 * Contract choosing one AutoAnimationAnimConfig from candidates, given the asking
 * AutoAnimationController.
 */
using System.Collections.Generic;
using GalsaNia.Animations.Config;

namespace GalsaNia.Animations
{
    public interface IAutoAnimationFilter
    {
        AutoAnimationAnimConfig FilterAnimations(AutoAnimationController sender, IEnumerable<AutoAnimationAnimConfig> animations);
    }
}
