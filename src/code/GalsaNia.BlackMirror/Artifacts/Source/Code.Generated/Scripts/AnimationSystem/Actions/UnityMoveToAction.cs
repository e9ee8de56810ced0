/*
 * Walks a scene object's character to the origin position and rotation that its animation provider
 * reports for AnimationName, as one step of a sequence. Start resolves the object, its animation
 * provider, the origin and the movement controller in that order; any missing piece logs an error
 * and ends the action at once by setting Done. Move type and speed overrides are applied at action
 * priority only when they differ from their defaults, and the same checks remove them again on
 * completion or abort. Abort also returns movement to player-driven control.
 */
using System;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Actions
{
    using GameCoreLib.Sequence.Actions;

    public class UnityMoveToAnimoAction : MoveToAnimoAction
    {
        private SceneObjectIdentifier _sceneObject;
        /// <summary>
        /// Filled by GetAnimationOrigin; AutoAnimationController reports the reference pose at time
        /// 0 for animations that carry a reference.
        /// </summary>
        private Vector3 _targetPosition;
        private CharacterMovementController _movementController;

        protected override void Start()
        {
            ISceneObjectMap objectMap = ServiceLocator.GetService<ISceneObjectMap>();
            _sceneObject = objectMap.GetAssetRepresentation(SceneObjectId);

            if(_sceneObject == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }

            IAnimationProvider animationProvider = _sceneObject.GetComponent<IAnimationProvider>();

            if(animationProvider == null)
            {
                Debug.LogError("Could not find AnimationProvider for " + SceneObjectId);
                Done = true;
                return;
            }

            Quaternion rot;
            // When the provider is an AutoAnimationController, an unknown animation or one without
            // a reference returns false with a zero position and identity rotation, which ends the
            // action here.
            bool exists = animationProvider.GetAnimationOrigin(AnimationName, out _targetPosition, out rot);

            if(!exists)
            {
                Debug.LogError("Could not find Animation " + AnimationName + " for " + SceneObjectId);
                Done = true;
                return;
            }
            
            _movementController = _sceneObject.GetComponent<CharacterMovementController>();
            
            if(_movementController == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            // The same condition guards clearing in OnMovementComplete and Abort, so setting and
            // clearing stay paired.
            if(UsedMoveType != GameCoreLib.Sequence.Enums.MoveType.Undefined)
            {
                _movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Action, UsedMoveType);
            }

            if(MaxSpeedNormalized != 1f)
            {
                _movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Action, MaxSpeedNormalized);
            }

            // The origin rotation is passed along with the position, unlike the close-to action,
            // which gives only a position and a distance.
            _movementController.MoveTo(_targetPosition, rot, OnMovementComplete, true);
        }

        /// <summary>
        /// The movement result is not inspected; the action finishes whether or not the character
        /// arrived.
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
            // Base abort runs first, then the overrides set in Start are removed and movement is
            // handed back to the player.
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
