/*
 * Each update fetches the camera manager from the service locator, projects the target with the
 * current director's camera into pixels and then into the canvas rect, and moves the transform
 * there; any missing piece leaves it in place.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors {
	// Places a screen-space element of the canvas over the point where the game camera sees the target.
	public class WorldToScreenAnchor : IAnchor {
		private readonly Canvas _canvas;
		private readonly Camera _uiCamera;
		private readonly Transform _target;

		public WorldToScreenAnchor(Canvas canvas, Camera uiCamera, Transform target) {
			_canvas = canvas;
			_uiCamera = uiCamera;
			_target = target;
		}

		public void UpdateTransform(Transform transform) {
			if (_canvas == null || _target == null) {
				return;
			}
			var cameraManager = ServiceLocator.GetService<ICameraManager>();
			if (cameraManager == null || cameraManager.CurrentDirector == null || cameraManager.CurrentDirector.Camera == null) {
				return;
			}

			var worldCamera = cameraManager.CurrentDirector.Camera;
			var viewportPoint = worldCamera.WorldToViewportPoint(_target.position);
			// Points at or behind the camera plane are skipped.
			if (viewportPoint.z <= 0f) {
				return;
			}
			var pixels = worldCamera.pixelRect;
			// Viewport 0..1 is mapped into the camera's pixel rect: x 0.5 with a rect at x 100 and
			// width 800 gives 500.
			var screenPoint = new Vector2(pixels.x + viewportPoint.x * pixels.width, pixels.y + viewportPoint.y * pixels.height);

			var canvasRect = _canvas.transform as RectTransform;
			// Overlay canvases convert without a camera.
			var canvasCamera = _canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : _uiCamera;
			Vector2 localPoint;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, canvasCamera, out localPoint)) {
				transform.position = canvasRect.TransformPoint(localPoint);
			}
		}
	}
}
