/*
 * Picks objects around the current player representation instead of through a camera. Distance is
 * measured on the horizontal plane from the player to the interaction point, and points outside a
 * vertical band count as infinitely far. The interaction test also requires the point to lie
 * inside a horizontal cone around the player's forward direction. The error is angle times
 * distance, so nearby objects straight ahead win. Values come from ControllerPickingBehaviour;
 * without that component there is no vertical limit and the cone is 180°.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using UnityEngine.Assertions;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public class ControllerPickingProvider : AbstractPickingProvider
    {
        private const float DEFAULT_SIGHT_RANGE = 2f;
        /// <summary>
        /// A 180° cone means a half-angle of 90°, so any point in the player's front half-plane
        /// qualifies.
        /// </summary>
        private const float DEFAULT_INTERACTION_ANGLE = 180f;
        private const float DEFAULT_INTERACTION_RANGE = 1f;
        private IPlayerControl _playerControl;

        public ControllerPickingProvider(IPlayerControl playerControl, IGameControl gameControl, ISceneObjectMap sceneObjectMap) : base(gameControl, sceneObjectMap)
        {
            _playerControl = playerControl;
        }

        // getter for current transform where raycast or distance checks are performed (e.g. camera or playerrepresentation)
        protected override Transform PickingOrigin
        {
            get {
                // Without a player representation the origin is null, so the base Update does
                // nothing for that frame.
                if (_playerControl.CurrentPlayerRepresentation != null)
                    return _playerControl.CurrentPlayerRepresentation.transform;
                else return null;
            }
        }

        float GetSightRange(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<ControllerPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.SightRange;
            }
            return DEFAULT_SIGHT_RANGE;
        }

        float GetInteractionRange(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<ControllerPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.InteractionRange;
            }
            return DEFAULT_INTERACTION_RANGE;
        }

        float GetMaxYDistance(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<ControllerPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.MaxYDistance;
            }
            // Without the component there is no upper limit on height.
            return float.PositiveInfinity;
        }

        float GetMinYDistance(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<ControllerPickingBehaviour>();
            if (pickingInfo != null)
            {
                return pickingInfo.MinYDistance;
            }
            // Without the component there is no lower limit on height.
            return float.NegativeInfinity;
        }

        float GetInteractionAngle(SceneObjectIdentifier sceneObject)
        {
            var pickingInfo = sceneObject.GetComponent<ControllerPickingBehaviour>();
            // While useDefaultInteractionAngle is set, the component's own InteractionAngle is
            // ignored and 180° applies.
            if (pickingInfo != null && !pickingInfo.useDefaultInteractionAngle)
            {
                return pickingInfo.InteractionAngle;
            }
            return DEFAULT_INTERACTION_ANGLE;
        }

        protected override bool IsItemInSightRange(SceneObjectIdentifier sceneObject)
        {
            var s = GetDistanceToOrigin(sceneObject);
            if (s > GetSightRange(sceneObject))
            {
                return false;
            }
            return true;
        }

        public override bool IsItemInInteractionRange(SceneObjectIdentifier sceneObject)
        {
            var s = GetDistanceToOrigin(sceneObject);
            if (s > GetInteractionRange(sceneObject))
            {
                return false;
            }

            var angle = GetAngle2DToOrigin(sceneObject);
            // Vector2.Angle is unsigned, from 0 to 180, so it is compared with half the cone
            // width; the cone is symmetric around forward.
            if (angle > 0.5f*GetInteractionAngle(sceneObject))
            {
                return false;
            }

            return true;
        }

        Vector2 _sceneObjectDir;
        Vector2 _originDir;
        /// <summary>
        /// Drops the height: the y field of each 2D vector holds the world z value, so only the
        /// heading on the ground plane counts.
        /// </summary>
        private float GetAngle2DToOrigin(SceneObjectIdentifier sceneObject)
        {
            var toSceneObject = sceneObject.InteractionPoint;
            var origin = PickingOrigin.position;
            _sceneObjectDir.x = (toSceneObject.x - origin.x);
            _sceneObjectDir.y = (toSceneObject.z - origin.z);
            _originDir.x = PickingOrigin.forward.x;
            _originDir.y = PickingOrigin.forward.z;

            return Vector2.Angle(_sceneObjectDir, _originDir);
        }

        /// <summary>
        /// Example: player at the origin and point at (1, 0.5, 1). The height 0.5 is inside the
        /// band [-1, 3], and the horizontal distance is about 1.414. That is inside the default
        /// sight range of 2 but outside the interaction range of 1.
        /// </summary>
        private float GetDistanceToOrigin(SceneObjectIdentifier sceneObject)
        {
            var interactionPoint = sceneObject.InteractionPoint;
            var toPoint = interactionPoint - PickingOrigin.position;
            if (toPoint.y > GetMaxYDistance(sceneObject) || toPoint.y < GetMinYDistance(sceneObject))
                return float.MaxValue;

            toPoint.y = 0;
            return toPoint.magnitude;
        }

        protected override float GetPickingError(SceneObjectIdentifier sceneObject)
        {
            // Example: 30° at 0.8 gives an error of 24, while 10° at 1.0 gives 10, so the second
            // object wins. An object dead ahead has an error of 0 whatever its distance.
            return GetAngle2DToOrigin(sceneObject) * GetDistanceToOrigin(sceneObject);
        }
    }
}
