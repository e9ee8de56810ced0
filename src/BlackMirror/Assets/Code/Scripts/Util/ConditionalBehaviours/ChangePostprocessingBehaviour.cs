/*
 * When its condition's event fires, puts Profile on the PostProcessingBehaviour of the camera
 * owned by the director with TargetCameraId. A missing id, camera or component only logs a
 * warning.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours
{
	public class ChangePostprocessingBehaviour : AbstractConditionalBehaviour
	{
		public PostProcessingProfile Profile;
		public string TargetCameraId = "CUTSCENE_CAMERA";

		private ICameraManager _cameraManager;

		protected override void Start()
		{
			// Looked up before base.Start so the manager is in place if base startup leads to
			// OnEventTriggered.
			_cameraManager = ServiceLocator.GetService<ICameraManager>();
			base.Start();
		}

		protected override void OnEventTriggered(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(TargetCameraId))
			{
				var director = _cameraManager.GetDirector(TargetCameraId);
				if (director.Camera != null)
				{
					var postprocessing = director.Camera.GetComponent<PostProcessingBehaviour>();
					if (postprocessing != null)
					{
						// Disabling and re-enabling runs the behaviour's OnDisable and OnEnable
						// around the profile swap.
						postprocessing.enabled = false;
						postprocessing.profile = Profile;
						postprocessing.enabled = true;
					}
					else
					{
						Debug.LogWarning("CameraDirector with Id " + TargetCameraId + " does not have Camera with PostProcessingBehaviour");
					}
				}
				else
				{
					Debug.LogWarning("CameraDirector with Id " + TargetCameraId + " does not have camera");
				}
			}
			else
			{
				Debug.LogWarning("TargetCameraId == null");
			}
		}
	}
}
