using UnityEngine;

using Vectrics;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public class CharacterVisualState
    {
        /// <summary>
        /// Angle of new direction vs. character forward direction. [-180, 180]
        /// </summary>
        public float Direction;

        /// <summary>
        /// Velocity of character forward. [-1,1]
        /// </summary>
        public float Walk;

        /// <summary>
        /// Velocity of character sidestep. [-1,1]
        /// </summary>
        public float SideStep;

        /// <summary>
        /// Normalized speed of animation depending on character current position.
        /// </summary>
        public float AnimSpeed;

        public float BlendDuration;

        public CharacterVisualStatusEffect Status;
    }
}
