/*
 * Keeps this camera's look in step with the lighting camera from
 * CameraDirector.FindLightingCameraGO, copying clear flags, background colour, volumetric
 * settings, post-processing and DreamEffect from it. Copying runs in Update whenever this camera
 * turns on, and through ResetValues after each context change. The post-processing component is
 * destroyed at Start, before each context change and whenever the camera turns off, so each
 * activation rebuilds it from the current source. A blendable source gets a
 * PostprocessingBlendFactorUpdater linking source and target; a plain source removes that updater.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
	[RequireComponent(typeof(Camera))]
	public class CutsceneCameraSettings : MonoBehaviour
	{
		/// <summary>
		/// Enabled state at the end of the last Update; comparing it with the current state detects
		/// turn-on and turn-off.
		/// </summary>
		private bool _wasEnabled;
		private Camera _camera;

		void Start()
		{
			_camera = GetComponent(typeof(Camera)) as Camera;

			ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangedMessage>(OnContextChanged);
			ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangingMessage>(OnContextChanging);

			Destroy(_camera.GetComponent<PostProcessingBehaviour>());
		}

		void OnDestroy()
		{
			ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
		}

		void OnContextChanging(CurrentContextChangingMessage obj)
		{
			Destroy(_camera.GetComponent<PostProcessingBehaviour>());
		}

		void OnContextChanged(CurrentContextChangedMessage obj)
		{
			ResetValues();
		}

		public void ResetValues()
		{
			var lastDirector = ServiceLocator.GetService<ICameraManager>().CurrentDirector;

			var camera = FindMainCamera();
			if (camera != null)
			{
				// The lighting camera is passed false via SetCameraActive unless it is the current
				// director's camera.
				if (lastDirector == null || lastDirector.Camera != camera)
				{
					CameraDirector.SetCameraActive(camera, false);
				}
			}
			CopyCameraSettingsFromCamera(camera);
		}

		void Update()
		{
			if (_camera.enabled && !_wasEnabled)
			{
				CopyCameraSettingsFromCamera(FindMainCamera());
			}
			if (!_camera.enabled && _wasEnabled)
			{
				Destroy(_camera.GetComponent<PostProcessingBehaviour>());
			}

			_wasEnabled = _camera.enabled;
		}

		void CopyCameraSettingsFromCamera(Camera camera)
		{
			if (camera == null)
			{
				Debug.LogWarning("Did not find camera with tag MainCamera");
				return;
			}
			_camera.clearFlags = camera.clearFlags;
			_camera.backgroundColor = camera.backgroundColor;
			var volCam = _camera.GetComponent<HxVolumetricCamera>();
			var sourceComponent = camera.GetComponent<PostProcessingBehaviour>();
			var targetComponent = _camera.GetComponent<PostProcessingBehaviour>();
			var blendFactorUpdater = _camera.GetComponent<PostprocessingBlendFactorUpdater>();

			// The as-cast plus Unity's object-to-bool conversion is true only when the source
			// exists and is a BlendablePostProcessingBehaviour.
			if (sourceComponent as BlendablePostProcessingBehaviour)
			{
				//If we need to blend, we need to use the blending components

				//Make sure we have the components
				if (targetComponent == null)
				{
					// An existing target is kept as it is, even a plain PostProcessingBehaviour,
					// which then fails the type check below.
					targetComponent = _camera.gameObject.AddComponent<BlendablePostProcessingBehaviour>();
				}
				if (blendFactorUpdater == null)
				{
					blendFactorUpdater = _camera.gameObject.AddComponent<PostprocessingBlendFactorUpdater>();
				}
				//Set source and target
				blendFactorUpdater.Source = sourceComponent as BlendablePostProcessingBehaviour;
				blendFactorUpdater.Target = targetComponent as BlendablePostProcessingBehaviour;
			}
			else
			{
				//We dont need blending, so we can use the default components and remove the blending ones

				//Make sure we have the components
				if (targetComponent == null)
				{
					targetComponent = _camera.gameObject.AddComponent<PostProcessingBehaviour>();
				}
				//Remove blending component if it exists
				if (blendFactorUpdater != null)
				{
					Destroy(blendFactorUpdater);
				}
			}

			//Copy values for the components
			CopyComponent(camera.GetComponent<HxVolumetricCamera>(), volCam);
			// Values are copied only when source and target are both blendable or both not; a
			// missing source counts as not blendable, and CopyComponent then returns at once.
			if ((sourceComponent as BlendablePostProcessingBehaviour && targetComponent as BlendablePostProcessingBehaviour)
				|| (!(sourceComponent as BlendablePostProcessingBehaviour) && !(targetComponent as BlendablePostProcessingBehaviour)))
			{
				//If both source and target are valid, then copy values
				CopyComponent(sourceComponent, targetComponent);
			}
			else
			{
				//If source and target types do not match, error
				Debug.LogError("Cannot copy values from BlendablePostProcessingBehaviour to PostProcessingBehaviour or the other way around");
			}

			//Remove effects from components, since they could be disruptive (e.g. pulsating sprites)
			volCam.callBackImageEffect = null;
			volCam.callBackImageEffectOpaque = null;
			if (_camera.GetComponent<DreamEffect>() != null)
			{
				// DestroyImmediate removes the old effect now rather than at frame end, so it
				// never sits beside the copy added below.
				DestroyImmediate(_camera.GetComponent<DreamEffect>());
			}

			if (camera.GetComponent<DreamEffect>() != null)
			{
				CopyComponent(camera.GetComponent<DreamEffect>(), _camera.gameObject.AddComponent<DreamEffect>());
			}

			//Set default profile if TPPB is on
			if (_camera.GetComponent<TweakablePostProcessingBehaviour>() != null && camera.GetComponent<TweakablePostProcessingBehaviour>())
			{
				_camera.GetComponent<TweakablePostProcessingBehaviour>()
					.ForceDefaultProfile(camera.GetComponentInChildren<TweakablePostProcessingBehaviour>().DefaultProfile);
			}
		}

		void CopyComponent<T>(T original, T destination) where T : Component
		{
			if (original == null || destination == null)
			{
				return;
			}
			// Copies the public fields of the source's runtime type by reflection; properties and
			// private fields are skipped, and the destination must be of that type or a subtype.
			var type = original.GetType();
			var fields = type.GetFields();
			foreach (var info in fields)
			{
				info.SetValue(destination, info.GetValue(original));
			}
		}

		Camera FindMainCamera()
		{
			var cam = CameraDirector.FindLightingCameraGO();
			if (cam != null)
			{
				return cam.GetComponent<Camera>();
			}
			return null;
		}
	}
}
