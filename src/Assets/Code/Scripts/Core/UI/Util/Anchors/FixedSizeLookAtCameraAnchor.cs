/*
 * UpdateTransform sets the position to target plus offset, aims the forward axis along the line
 * from the camera using the camera's up, and scales by the target's depth in front of the camera.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors {
	// Places a world-space element at a target, turned to the camera and scaled so it keeps its size on screen.
	public class FixedSizeLookAtCameraAnchor : IAnchor {
		private readonly Camera _camera;
		private readonly Transform _target;
		private readonly Vector3 _offset;
		private readonly float _size;

		public FixedSizeLookAtCameraAnchor(Camera camera, Transform target, Vector3 offset, float size) {
			_camera = camera;
			_target = target;
			_offset = offset;
			_size = size;
		}

		protected virtual Camera Camera {
			get { return _camera; }
		}

		public void UpdateTransform(Transform transform) {
			var camera = Camera;
			if (camera == null || _target == null) {
				return;
			}

			var position = _target.position + _offset;
			var cameraTransform = camera.transform;
			var direction = position - cameraTransform.position;
			transform.position = position;
			// Skipped when the point coincides with the camera, where LookRotation has no
			// direction.
			if (direction != Vector3.zero) {
				transform.rotation = Quaternion.LookRotation(direction, cameraTransform.up);
			}

			// Depth along the camera's forward axis, clamped at 0 behind it; size 0.01 at depth 20
			// gives scale 0.2.
			var distance = Mathf.Max(0f, Vector3.Dot(direction, cameraTransform.forward));
			transform.localScale = Vector3.one * (_size * distance);
		}
	}
}
