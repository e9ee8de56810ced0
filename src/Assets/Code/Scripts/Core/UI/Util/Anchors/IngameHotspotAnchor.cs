/*
 * Gives the base no fixed camera; Camera is asked on every update and returns the current
 * director's camera, or null when there is no manager or director, which makes the base skip that
 * update.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors {
	// A hotspot anchor that follows whichever camera currently directs the scene.
	public class IngameHotspotAnchor : FixedSizeLookAtCameraAnchor {
		private readonly ICameraManager _cameraManager;

		public IngameHotspotAnchor(ICameraManager cameraManager, Transform target, Vector3 offset, float size)
			: base(null, target, offset, size) {
			_cameraManager = cameraManager;
		}

		protected override Camera Camera {
			get {
				if (_cameraManager == null || _cameraManager.CurrentDirector == null) {
					return null;
				}
				return _cameraManager.CurrentDirector.Camera;
			}
		}
	}
}
