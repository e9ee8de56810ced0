/*
 * Plays a named animation on the AutoAnimationController of the scene object the sequence action
 * targets, and marks the action Done when playback reports back. Lookup failures are logged and
 * also end the action so a sequence does not wait on a missing object.
 */
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Actions
{
	public class UnityAnimationAction : AnimationAction
	{
		private AutoAnimationController _animationController;

		/// <summary>
		/// Lazily resolved; on a failed lookup it marks the action Done and returns null, and since
		/// the field stays null the lookup is retried on the next access.
		/// </summary>
		private AutoAnimationController AnimationController
		{
			get
			{
				if (_animationController == null)
				{
					ISceneObjectMap som = ServiceLocator.GetService<ISceneObjectMap>();
					SceneObjectIdentifier soi = som.GetAssetRepresentation(SceneObjectId);
					if (soi == null)
					{
						Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
						Done = true;
						return null;
					}
					_animationController = soi.GetComponent<AutoAnimationController>();
					if (_animationController == null)
					{
						Debug.LogError("Could not find AutoAnimationController for " + SceneObjectId);
						Done = true;
						return null;
					}
				}
				return _animationController;
			}
		}

		public override void PrepareActivation()
		{
			if (AnimationController != null)
			{
				AnimationController.SetAnimationPending(AnimationName);
			}
		}

		public override bool MayActivate()
		{
			// A missing controller does not block activation.
			if (AnimationController == null)
			{
				return true;
			}
			if (ForcePlayback)
			{
				return true;
			}
			// Without ForcePlayback, activation waits until the controller reports it can be
			// interrupted.
			return AnimationController.IsInterruptable;
		}

		protected override void Start()
		{
			ISceneObjectMap som = ServiceLocator.GetService<ISceneObjectMap>();
			SceneObjectIdentifier soi = som.GetAssetRepresentation(SceneObjectId);
			if (soi == null)
			{
				Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
				Done = true;
				return;
			}
			AutoAnimationController animationController = soi.GetComponent<AutoAnimationController>();
			if (animationController == null)
			{
				Debug.LogError("Could not find AutoAnimationController for " + SceneObjectId);
				Done = true;
				return;
			}
			// Done is set whatever result the playback callback reports.
			animationController.PlayAnimation(AnimationName, result => Done = true, ForcePlayback);
		}
	}
}
