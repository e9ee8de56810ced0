/*
 * Moves a scene object to a target's position and rotation through its movement controller.
 * Optional move type and speed overrides are applied at Action priority for the move. Start
 * resolves the object, target and controller and finishes early with an error if any is missing.
 * The action finishes right away or when movement completes, depending on WaitForComplete.
 * Completion and Abort clear the same overrides under the same conditions, and Abort also returns
 * the character to player-driven movement.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;
using Enums = GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityMoveToPositionAction : MoveToPositionAction
    {
        private SceneObjectIdentifier sceneObject;
        private SceneObjectIdentifier target;

        private CharacterMovementController _movementController;

        protected override void Start()
        {
            Debug.Log("MOVE " + SceneObjectId + " TO POSITION: " + TargetId);

            var sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();

            sceneObject = sceneObjectMap.GetAssetRepresentation(SceneObjectId);
            target = sceneObjectMap.GetAssetRepresentation(TargetId);

            if (sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            if (target == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + TargetId);
                Done = true;
                return;
            }

            _movementController = sceneObject.GetComponent<CharacterMovementController>();
            if (_movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            _movementController.MoveTo(target.transform.position, target.transform.rotation, OnMovementComplete, true, MessageTag);
            // Idle means no move type override, and 1.0 means no speed override; the clearing code
            // uses these same tests so it clears only what was set.
            if (UsedMoveType != Enums.MoveType.Idle)
            {
                _movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Action, UsedMoveType);
            }
            if (MaxSpeedNormalized != 1.0f)
            {
                _movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Action, MaxSpeedNormalized);
            }

            if (!WaitForComplete)
            {
                Done = true;
            }
        }

        /// <summary>
        /// Runs for any movement result, so overrides are removed even if the move did not reach
        /// the target.
        /// </summary>
        private void OnMovementComplete(MovementResult result)
        {
            if (UsedMoveType != Enums.MoveType.Idle)
            {
                _movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
            }
            if (MaxSpeedNormalized != 1.0f)
            {
                _movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
            }

            // When WaitForComplete is off, Done was already set in Start and only the cleanup here
            // matters.
            if (WaitForComplete)
            {
                Done = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
            if (UsedMoveType != Enums.MoveType.Idle)
            {
                _movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
            }
            if (MaxSpeedNormalized != 1.0f)
            {
                _movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
            }
            // After the overrides are cleared, the character is handed back to player control.
            _movementController.MovePlayerDriven();
        }
    }
}
