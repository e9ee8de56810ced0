using System.Collections.Generic;
using GalsaNia.Animations.Config;

namespace GalsaNia.Animations
{
    /// <summary>
    /// read-only view of a controller, its state collection and its player; it holds references,
    /// not copies, so each getter returns the live value at the moment it is read.
    /// </summary>
    public class AutoAnimationDebugInfo
    {
        /// <summary>
        /// the animation controller this debug info is refering to
        /// </summary>
        private AutoAnimationController _aac;

        /// <summary>
        /// the collection of states contained in the animation controller
        /// </summary>
        private AutoAnimationStateCollection _states;

        /// <summary>
        /// the player currently playing animations
        /// </summary>
        private IAnimationPlayer _player;
        /// <summary>
        /// creates a new instance of the <see cref="AutoAnimationDebugInfo"/> class. 
        /// </summary>
        internal AutoAnimationDebugInfo(AutoAnimationController aac, AutoAnimationStateCollection states, IAnimationPlayer player)
        {
            _aac = aac;
            _states = states;
            _player = player;
        }

        /// <summary>
        /// gets the name of the current state
        /// </summary>
        public string CurrentStateName
        {
            get { return _aac.CurrentStateName; }
        }

        /// <summary>
        /// gets the current animation configuration
        /// </summary>
        public AutoAnimationAnimConfig CurrentAnimation
        {
            // null when the player has no current animation, instead of failing on the missing
            // item.
            get { return _player.CurrentAnimation != null ? _player.CurrentAnimation.Config : null; }
        }

        /// <summary>
        /// gets the animation configuration that will be played
        /// </summary>
        public AutoAnimationAnimConfig PendingAnimation
        {
            get { return _player.PendingAnimation != null ? _player.PendingAnimation.Config : null; }
        }

        /// <summary>
        /// gets the collection of available states
        /// </summary>
        public IEnumerable<string> States
        {
            // lazy: the collection is walked only when the caller enumerates, and again on every
            // enumeration.
            get { foreach (AutoAnimationStateItem state in _states.GetStates()) { yield return state.Name; } }
        }

        /// <summary>
        /// gets the animations of a certain state
        /// </summary>
        public IEnumerable<AutoAnimationAnimConfig> GetAnimations(string state)
        {
            AutoAnimationStateItem stateItem = _states.GetState(state);
            // an unknown state name yields an empty sequence rather than null.
            if (stateItem != null) foreach (AutoAnimationAnimConfig animation in stateItem.Animations) { yield return animation; }
        }
    }
}
