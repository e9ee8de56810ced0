/*
 * Forwards trigger entries and exits of MovementRestrictionRegion colliders to the
 * CharacterMovementController found in this object's parents.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public class MovementRestrictionActivator : MonoBehaviour
    {
        private CharacterMovementController _controller;

        /// <summary>
        /// The controller is looked up once; a missing parent controller would fail only when a
        /// trigger fires.
        /// </summary>
        private void Awake()
        {
            this._controller = GetComponentInParent<CharacterMovementController>();
        }

        private void OnTriggerEnter(Collider other)
        {
            // The region component may sit on any parent of the collider; the collider itself is
            // what gets passed on.
            var restricitonRegion = other.GetComponentInParent<MovementRestrictionRegion>();
            if (restricitonRegion != null)
            {
                // the player character entered a MovementRestrictionRegion
                this._controller.MovementRestrictionEntered(other);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var restricitonRegion = other.GetComponentInParent<MovementRestrictionRegion>();
            if (restricitonRegion != null)
            {
                // the player character exited a MovementRestrictionRegion
                this._controller.MovementRestrictionExited(other);
            }
        }
    }
}
