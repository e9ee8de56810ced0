/*
 * Walks a character to the origin of a named animation and then plays that animation as a sequence
 * action. Start resolves the scene object, its animation provider and movement controller, ending
 * the action with a logged error if any is missing or the animation has no origin. Move-type and
 * speed overrides are set at Action priority for the walk and cleared when movement completes or
 * the action is aborted. The movement callback only raises a flag; the next Update starts the
 * animation, and the action is Done when playback reports back.
 */
using System;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Sequence.Enums;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Actions
{
	public class UnityMoveAndPlayAction : MoveAndPlayAction
	{
		private SceneObjectIdentifier _sceneObject;
		private Vector3 _targetPosition;
		/// <summary>
		/// Raised by the movement callback and consumed in Update, so the animation starts on the
		/// action's own update rather than inside the callback.
		/// </summary>
		private Boolean _readyToAnimate;
		private CharacterMovementController _movementController;

		protected override void Start()
		{
			_readyToAnimate = false;

			var som = ServiceLocator.GetService<ISceneObjectMap>();
			_sceneObject = som.GetAssetRepresentation(SceneObjectId);

			if (_sceneObject == null)
			{
				Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
				Done = true;
				return;
			}

			var ap = _sceneObject.GetComponent<IAnimationProvider>();

			if (ap == null)
			{
				Debug.LogError("Could not find AnimationProvider for " + SceneObjectId);
				Done = true;
				return;
			}

			Quaternion targetRotation;
			var success = ap.GetAnimationOrigin(AnimationName, out _targetPosition, out targetRotation);
			if (!success)
			{
				Debug.LogError("Could not find Animation " + AnimationName + " for " + SceneObjectId);
				Done = true;
				return;
			}

			_movementController = _sceneObject.GetComponent<CharacterMovementController>();
			if (_movementController == null)
			{
				Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
				Done = true;
				return;
			}

			// Undefined keeps the character's current move type, and 1.0 leaves speed uncapped;
			// the same conditions decide what is cleared later.
			if (UsedMoveType != MoveType.Undefined)
			{
				_movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Action, UsedMoveType);
			}

			if (MaxSpeedNormalized != 1.0f)
			{
				_movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Action, MaxSpeedNormalized);
			}


			_movementController.MoveTo(_targetPosition, targetRotation, OnMovementComplete, true, null, true);
		}

		private void OnMovementComplete(MovementResult result)
		{
			// The movement result is not inspected, so the animation starts whatever the outcome.
			if (UsedMoveType != MoveType.Undefined)
			{
				_movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
			}

			if (MaxSpeedNormalized != 1.0f)
			{
				_movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
			}

			_readyToAnimate = true;
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			if (_readyToAnimate)
			{
				// Lowered before playing so the animation is started only once.
				_readyToAnimate = false;
				var animator = _sceneObject.GetComponent<IAnimationProvider>();
				animator.PlayAnimation(AnimationName, result => Done = true, false);
			}
		}

		public override void Abort()
		{
			base.Abort();

			if (UsedMoveType != MoveType.Undefined)
			{
				_movementController.ClearMoveTypeOverride(CharacterMovementController.OverridePriority.Action);
			}

			if (MaxSpeedNormalized != 1.0f)
			{
				_movementController.ClearMaxSpeedOverride(CharacterMovementController.OverridePriority.Action);
			}

			// After clearing the overrides, movement control goes back to the player.
			_movementController.MovePlayerDriven();
		}
	}
}
