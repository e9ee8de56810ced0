/*
 * Moves a scene object's character until it is within TargetDistance of another scene object, as
 * one step of a sequence. Start resolves both ids through the scene object map, fetches the
 * character's movement controller, applies move type and speed overrides at action priority when
 * they differ from their defaults, and starts the move with a completion callback. Completion and
 * Abort clear the same overrides; Abort also hands movement back to player-driven control. Any
 * failed lookup logs an error and ends the action at once by setting Done.
 */
using System;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Actions
{
    using GameCoreLib.Sequence.Actions;

    public class UnityMoveCloseToAction : MoveCloseToAction
    {
        SceneObjectIdentifier sceneObject;
        SceneObjectIdentifier target;
        private CharacterMovementController _movementController;
        
        protected override void Start()
        {
            Debug.Log("MOVE " + SceneObjectId + " CLOSE TO  " + TargetId);
            
            ISceneObjectMap objectMap = ServiceLocator.GetService<ISceneObjectMap>();
            sceneObject = objectMap.GetAssetRepresentation(SceneObjectId);
            // The target is resolved once and its position is read only when the move starts, so
            // the move heads to where the target stood at that moment.
            target = objectMap.GetAssetRepresentation(TargetId);

            if(sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            if(target == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + TargetId);
                Done = true;
                return;
            }
            
            _movementController = sceneObject.GetComponent<CharacterMovementController>();
            
            if(_movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            // The same condition guards clearing in OnMovementComplete and Abort, so setting and
            // clearing stay paired; change all of them together.
            if(UsedMoveType != GameCoreLib.Sequence.Enums.MoveType.Undefined)
            {
                _movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Action, UsedMoveType);
            }

            // A normalized speed of exactly 1 needs no override.
            if(MaxSpeedNormalized != 1f)
            {
                _movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Action, MaxSpeedNormalized);
            }
            
            _movementController.MoveTo(target.transform.position, TargetDistance, OnMovementComplete);
        }

        /// <summary>
        /// The movement result is not inspected; the action finishes whether or not the move
        /// reached its goal.
        /// </summary>
        private void OnMovementComplete(MovementResult result)
        {
            if(UsedMoveType != GameCoreLib.Sequence.Enums.MoveType.Undefined)
            {
                _movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
            }

            if(MaxSpeedNormalized != 1f)
            {
                _movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
            }

            Done = true;
        }
        public override void Abort()
        {
            // Base abort runs first, then the overrides set in Start are removed before control
            // returns to the player.
            base.Abort();

            if(UsedMoveType != GameCoreLib.Sequence.Enums.MoveType.Undefined)
            {
                _movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
            }

            if(MaxSpeedNormalized != 1f)
            {
                _movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
            }

            _movementController.MovePlayerDriven();
        }
    }

}
