/*
 * Inspector settings per object, read by ControllerPickingProvider: horizontal sight and
 * interaction ranges, a vertical band relative to the player, and an optional interaction cone
 * angle.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    [RequireComponent(typeof(SceneObjectIdentifier))]
    public class ControllerPickingBehaviour : MonoBehaviour
    {
        public float SightRange = 2f;
        public float InteractionRange = 1f;
        public float MaxYDistance = 3f;
        public float MinYDistance = -1f;
        public bool useDefaultInteractionAngle = true;
        public float InteractionAngle = 120f;

        private void OnDrawGizmosSelected()
        {
        }
    }
}
