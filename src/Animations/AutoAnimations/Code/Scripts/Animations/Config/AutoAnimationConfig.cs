using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// defines a animation controller configuration
    /// </summary>
    public class AutoAnimationConfig : ScriptableObject
    {
        /// <summary>
        /// the name of the asset package of the animations
        /// </summary>
        public string PackageName;

        /// <summary>
        /// the name of the assets file containing the animations
        /// </summary>
        public string BaseResourceName;

        /// <summary>
        /// the name of the actor this animation package belongs to
        /// </summary>
        public string Actor;

        /// <summary>
        /// list of contained animation states
        /// </summary>
        public List<AutoAnimationStateConfig> States;
    }
}
