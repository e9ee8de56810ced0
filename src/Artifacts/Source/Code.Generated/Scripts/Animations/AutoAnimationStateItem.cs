using System;
using System.Collections.Generic;
using GalsaNia.Animations.Config;

namespace GalsaNia.Animations
{
    /// <summary>
    /// one named state with the animation configurations added to it, possibly from several config
    /// assets.
    /// </summary>
    internal class AutoAnimationStateItem
    {
        /// <summary>
        /// the name of this state
        /// </summary>
        private string _name;

        /// <summary>
        /// list of available animations
        /// </summary>
        private List<AutoAnimationAnimConfig> _animations;

        /// <summary>
        /// creates a new item instance
        /// </summary>
        public AutoAnimationStateItem(string name)
        {
            _name = name;
            _animations = new List<AutoAnimationAnimConfig>();
        }

        /// <summary>
        /// gets the state name
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// adds the given animations
        /// </summary>
        internal void AddAnimations(List<AutoAnimationAnimConfig> animations, AutoAnimationConfig owner)
        {
			int animationCount = animations.Count;
			for (int i = 0; i < animationCount; i++)
			{
	            AutoAnimationAnimConfig animation = animations[i];
	            // an animation already in the list is neither added again nor has its source
	            // config replaced, so the first owner is kept.
	            if (!_animations.Contains(animation))
	            {
		            animation.SetSourceConfig(owner);
		            _animations.Add(animation);
	            }
			}
        }

        /// <summary>
        /// does the state contain an animation of the name
        /// </summary>
        internal bool HasAnimation(string name)
        {
            // null entries are skipped in every lookup.
            return _animations.Exists(anim => anim != null && anim.Name == name);
        }

        /// <summary>
        /// returns the animation of the given name
        /// </summary>
        internal AutoAnimationAnimConfig GetAnimation(string name)
        {
			int animationCount = _animations.Count;
			for (int i = 0; i < animationCount; i++)
			{
				AutoAnimationAnimConfig animConfig = _animations[i];
				// returns the first match in insertion order, or null when no animation has the
				// name.
				if (animConfig != null && animConfig.Name == name) return animConfig;
			}
	        return null;
        }

        /// <summary>
        /// gets an eumeration of all available animations
        /// </summary>
        public IEnumerable<AutoAnimationAnimConfig> Animations
        {
            get { for (int i = 0; i < _animations.Count; i++) yield return _animations[i]; }
        }

        /// <summary>
        /// gets a transition animation targeting the given state
        /// </summary>
        internal AutoAnimationAnimConfig GetTransitionAnimation(string targetState)
        {
            // first animation whose TargetState matches, or null when there is none.
            return _animations.Find(anim => anim != null && anim.TargetState == targetState);
        }
    }
}
