using System;
using System.Collections.Generic;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// defines a animation state configuration
    /// </summary>
    [Serializable]
    public class AutoAnimationStateConfig
    {
        /// <summary>
        /// the unique name of this animation state
        /// </summary>
        public string Name;

        /// <summary>
        /// an array containing all animation states of this state
        /// </summary>
        public List<AutoAnimationAnimConfig> Animations;
    }
}
