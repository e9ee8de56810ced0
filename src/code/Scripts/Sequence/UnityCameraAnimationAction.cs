/*
 * Plays a named animation on a scene object as a sequence step: automatic camera changes are
 * turned off and the camera switches to the object's director, then the object's
 * AutoAnimationController plays the animation.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using CameraSystem;
    using GameCoreLib;
    using Scenes;
    using GameCoreLib.Sequence.Actions;

    public class UnityCameraAnimationAction : CameraAnimationAction
	{
		#region Constructors & Publics

		protected override void Start()
        {
            ICameraManager camMgr = ServiceLocator.GetService<ICameraManager>();
            camMgr.AutomaticCameraChange = false;
            camMgr.SwitchToDirector(SceneObjectId, false);

            ISceneObjectMap map = ServiceLocator.GetService<ISceneObjectMap>();
            SceneObjectIdentifier identifier = map.GetAssetRepresentation(SceneObjectId);
            
			// A missing map entry or a missing controller throws a NullReferenceException here.
			Animations.AutoAnimationController controller = identifier.GetComponent<Animations.AutoAnimationController>();
			controller.PlayAnimation(AnimationName);
			// Done is set in the same call, so the action finishes as soon as PlayAnimation
			// returns.
			Done = true;
		}

		#endregion

	}
}
