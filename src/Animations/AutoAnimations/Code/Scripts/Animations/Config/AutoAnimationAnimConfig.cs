using System;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// Defines an animation from within the configuration file
    /// </summary>
    [Serializable]
    public class AutoAnimationAnimConfig
    {
        /// <summary>
        /// the name of this animation
        /// </summary>
        public string Name;

        /// <summary>
        /// the numeric identifier
        /// </summary>
        public int Id;

        /// <summary>
        /// name of the animation state reached after this animation
        /// </summary>
        public string TargetState;

        /// <summary>
        /// list of additional properties
        /// </summary>
        public AutoAnimationPropertyCollection Properties;

        /// <summary>
        /// reference to the animation resource
        /// </summary>
        public AnimationReference Reference;

        /// <summary>
        /// cached abortable value
        /// </summary>
        private bool? _abortable = null;

        /// <summary>
        /// the cached animation chance
        /// </summary>
        private float _cachedChance = -1f;

        /// <summary>
        /// returns true if this animation has a valid reference
        /// </summary>
        public bool HasReference
        {
            get { return Reference != null && Reference.Exists; }
        }

        /// <summary>
        /// the configuration this animation is sourced from
        /// </summary>
        public AutoAnimationConfig Source { get; private set; }

        /// <summary>
        /// the chance of this animation to be played
        /// </summary>
        public float Chance
        {
            get
            {
                if (_cachedChance == -1f)
                {
                    _cachedChance = Properties.GetProperty("Chance", 0f);
                }
                return _cachedChance;
            }
        }

        /// <summary>
        /// gets a boolean value describing if this animation is abortable
        /// </summary>
        public bool Abortable
        {
            get
            {
                if (!_abortable.HasValue) _abortable = Properties.GetBoolProperty("Abortable");
                return _abortable.Value;
            }
        }

        /// <summary>
        /// gets the animation id of a blend-pair
        /// </summary>
        public int BlendPairAnimationId
        {
            get { return Properties.GetProperty<int>("blendPair",0); }
        }

        /// <summary>
        /// defines the configuration this animation originates from
        /// </summary>
        internal void SetSourceConfig(AutoAnimationConfig source)
        {
            this.Source = source;
        }
    }
}
