/*
 * Picks objects by how close their interaction point appears to the centre of the camera view. The
 * distance is taken in viewport units, with x scaled by the aspect ratio so that horizontal and
 * vertical offsets count alike. The sight test can also reject objects hidden behind colliders,
 * while the interaction test only applies its own, usually tighter, range. Values per object come
 * from CameraPickingBehaviour, and the defaults here match that component's defaults. Subclasses
 * supply the Camera.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using UnityEngine.Assertions;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public abstract class CameraPickingProvider : AbstractPickingProvider
    {
        private const float DEFAULT_SIGHT_RANGE = 0.4f;
        private const float DEFAULT_INTERACTION_RANGE = 0.2f;
        public CameraPickingProvider(IGameControl gameControl, ISceneObjectMap sceneObjectMap) : base(gameControl, sceneObjectMap)
        {
        }

        // getter for current transform where raycast or distance checks are performed (e.g. camera or playerrepresentation)
        protected abstract Camera Camera { get; }
        /// <summary>
        /// A null camera gives a null origin, so the base Update does nothing for that frame.
        /// </summary>
        protected override Transform PickingOrigin
        {
            get {
                if (Camera != null)
                    return Camera.transform;
                else return null;
            }
        }

        float GetSightRange(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<CameraPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.SightRange;
            }
            return DEFAULT_SIGHT_RANGE;
        }

        float GetInteractionRange(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<CameraPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.InteractionRange;
            }
            return DEFAULT_INTERACTION_RANGE;
        }

        protected float GetMaxZDistance(SceneObjectIdentifier sceneObject) 
        {
            var pickingInfo = sceneObject.GetComponent<CameraPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.MaxZDistance;
            }
            return float.MaxValue;
        }

        bool UseRaycast(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<CameraPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.UseRaycast;
            }
            return false;
        }

        protected override bool IsItemInSightRange(SceneObjectIdentifier sceneObject)
        {
            if (Camera == null)
                return false;
            var s = GetDistanceToScreenCenter(sceneObject);
            if (s > GetSightRange(sceneObject))
            {
                return false;
            }
            var hit = new RaycastHit();
            // Casts from the camera toward the interaction point. A hit nearer than the point
            // counts as blocked; no hit, or a hit at or beyond the point, counts as visible.
            if (UseRaycast(sceneObject) && Physics.Raycast(Camera.transform.position, sceneObject.InteractionPoint - Camera.transform.position, out hit))
            {
                if (hit.distance < Vector3.Distance(Camera.transform.position, sceneObject.InteractionPoint))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool IsItemInInteractionRange(SceneObjectIdentifier sceneObject)
        {
            if (Camera == null)
                return false;
            var s = GetDistanceToScreenCenter(sceneObject);
            if (s > GetInteractionRange(sceneObject))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example on a 16:9 screen (aspect about 1.778): viewport (0.75, 0.5) gives (0.444, 0),
        /// which is outside the default sight range of 0.4. Viewport (0.6, 0.6) gives (0.178, 0.1),
        /// a distance of about 0.204: in sight, but just outside the interaction range of 0.2.
        /// </summary>
        protected virtual float GetDistanceToScreenCenter(SceneObjectIdentifier sceneObject)
        {
            var cam = Camera;
            float iw = (float)Screen.width / Screen.height;
            var vector = cam.WorldToViewportPoint(sceneObject.InteractionPoint);
            // A point behind the camera (z below 0) or beyond the maximum depth returns MaxValue,
            // which fails every range test.
            if (vector.z < 0 || vector.z > GetMaxZDistance(sceneObject))
                return float.MaxValue;

            return new Vector2(iw * (vector.x - 0.5f), vector.y - 0.5f).magnitude;
        }

        protected override float GetPickingError(SceneObjectIdentifier sceneObject)
        {
            // The error is the screen distance itself, so the candidate nearest the view centre
            // wins.
            return GetDistanceToScreenCenter(sceneObject);
        }
    }
}
