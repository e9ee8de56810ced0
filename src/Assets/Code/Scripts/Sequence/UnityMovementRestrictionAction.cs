/*
 * Applies a sequence's movement restriction to one scene object. Start resolves the object's Unity
 * representation through the scene object map, sets move type and maximum speed overrides on its
 * CharacterMovementController at Sequence priority, and records the same pair in the object's
 * persistence.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityMovementRestrictionAction : MovementRestrictionAction
    {
        protected override void Start()
        {
            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();
            var sceneObject = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            // A missing object or controller only logs an error, and base.Start still runs on
            // every path, so the base action's start logic is never skipped.
            if (sceneObject == null)
            {
                Debug.LogError("Could not find scene object " + SceneObjectId);
                base.Start();
                return;
            }

            var movementController = sceneObject.GetComponent<CharacterMovementController>();

            if (movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                base.Start();
                return;
            }

            movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Sequence, UsedMoveType);
            movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Sequence, MaxSpeedNormalized);

            // The persisted values are the same pair just given to the controller, so stored and
            // live state agree.
            sceneObject.Persistance.StoreMovementRestriction(UsedMoveType, MaxSpeedNormalized);
            base.Start();
        }
    }
}
