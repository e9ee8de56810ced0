/*
 * Drives the vision preview. Until its vision is enabled, each frame it measures the player's
 * horizontal distance to the hotspot transform chosen by CurrentHotspot and passes a 0–1 start
 * intensity to SetVisionStartIntensity. Update does nothing until SceneObjectIdentifierInitialized
 * has run.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using IPlayerControl = GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.IPlayerControl;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
	[RequireComponent(typeof(SceneObjectIdentifier))]
	public class VisionBehaviour : MonoBehaviour
	{
		public float MinActivationDistance;
		public float MaxActivationDistance;

		private IPlayerControl _playerControl;
		private IVisionSystem _visionControl;
		private IVisionComponent _vision;
		public Transform[] HotSpots;

		public void SceneObjectIdentifierInitialized()
		{
			_playerControl = ServiceLocator.GetService<IPlayerControl>();
			_visionControl = ServiceLocator.GetService<IVisionSystem>();
			_vision = GetComponent<SceneObjectIdentifier>().LogicAsset.GetComponent<IVisionComponent>();
		}

		public void Update()
		{
			if (_vision != null && _playerControl.CurrentPlayerRepresentation != null && !_vision.Enabled)
			{
				int index = _visionControl.CurrentHotspot;

				// An index outside HotSpots leaves the last intensity unchanged.
				if (index < 0 || index >= HotSpots.Length)
					return;
				
				var pos = _playerControl.CurrentPlayerRepresentation.transform.position;
				var visionHotSpotPosition = HotSpots[index].position;

				// Height is ignored. The intensity is 1 within MinActivationDistance and 0 beyond
				// MaxActivationDistance; for example, 2 and 6 with a distance of 4 give 0.5.
				var dist = (new Vector2(pos.x, pos.z) - new Vector2(visionHotSpotPosition.x, visionHotSpotPosition.z)).magnitude;
				var activation = Mathf.InverseLerp(MaxActivationDistance, MinActivationDistance, dist);
				_visionControl.SetVisionStartIntensity(activation);
			}
		}
	}
}
