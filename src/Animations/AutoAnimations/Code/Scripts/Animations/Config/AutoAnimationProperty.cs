using System;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// defines a key-value-pair property set
    /// </summary>
    [Serializable]
    public class AutoAnimationProperty
    {
        /// <summary>
        /// the key of this pair
        /// </summary>
        public string Key;

        /// <summary>
        /// the value of this pair
        /// </summary>
        public string Value;
    }
}
