/*
 * Inspector settings per object, read by CameraPickingProvider: viewport-distance ranges for sight
 * and interaction, an optional occlusion raycast and a depth cutoff.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    [RequireComponent(typeof(SceneObjectIdentifier))]
    public class CameraPickingBehaviour : MonoBehaviour
    {
        public bool UseRaycast;
        public float SightRange = 0.4f;
        public float InteractionRange = 0.2f;
        public float MaxZDistance = float.MaxValue;

        private void OnDrawGizmosSelected()
        {
        }
    }
}
