using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// Base class for <see cref="CameraStandModule"/> and <see cref="CameraShotModule"/>.
    /// </summary>
    public abstract class BaseCameraShotModule : AbstractCameraModule
    {
        private float _oldNearClippingPlane;
        protected float _currentSpeedCurvePosition;
        protected Vector3 _focusTargetPositionWithOffset;

        /// <summary>
        ///         Setting this value to true makes it easier to move the whole set of cameras in the scene around. Use this instead of setting the debug mode to true for this definition. Then you can move the group of cameras with the mouse while holding the left Ctrl button down.
        /// </summary>
        public bool MoveAllCameraShotsAndNodes = false;

        /// <summary>
        /// Setting this to a positive value will override the near clip plane of the camera while processing the
        /// state of this camera.
        /// </summary>
        public float NearClippingPlaneOverride = -1;

        public Vector3 FocusTargetOffset = default(Vector3);

        /// <summary>
        /// Returns how many nodes are in the module.
        /// </summary>
        /// <returns></returns>
        public abstract int GetNodeCount();

        /// <summary>
        /// Gets the position of the specified node.
        /// </summary>
        /// <returns></returns>
        /// <param name="index">Index.</param>
        public abstract Vector3 GetNode(int index);

        /// <summary>
        /// Sets the position of the specified node.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="value">Value.</param>
        public abstract void SetNode(int index, Vector3 value);

        /// <summary>
        /// Gets the camera index (the camera that gives the best shot when the focus target is closest to the node).
        /// </summary>
        /// <returns></returns>
        /// <param name="nodeIndex">Node index.</param>
        public abstract int GetNodeCameraIndex(int nodeIndex);

		/// <summary>
		/// Stores the available camera shots.
		/// </summary>
		public abstract List<CameraShot> CameraShots {
			get;
			set;
		}

        /// <summary>
        /// Adds a node that maps to the specified camera shot.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="cameraShotIndex">Camera shot index.</param>
        public abstract void AddNode(Vector3 position, int cameraShotIndex);

        /// <summary>
        /// Stores the inertia settings for camera movement.
        /// </summary>
        [Serializable]
        public class InertiaSettings {
			public bool UseInertia = true;
			public float MaxSpeed = 1;
			public float AccelerationTimeInSeconds = 1;
			public float DecelerationTimeInSeconds = 1;
			public AnimationCurve SpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		}

		/// <summary>
		/// Controls camera movement inertia.
		/// </summary>
		public InertiaSettings Inertia = new InertiaSettings();

		/// <summary>
		/// Updates the focus target position with offset.
		/// </summary>
		/// <param name="focusTarget">Focus target.</param>
		protected virtual void UpdateFocusTargetPositionWithOffset (Transform focusTarget) {
			if (focusTarget == null) {
				_focusTargetPositionWithOffset = Vector3.zero;
			} else { 
				// The offset is rotated by the target, so FocusTargetOffset is in the target's
				// local space. A null target yields the world origin.
				_focusTargetPositionWithOffset = focusTarget.position + focusTarget.rotation * FocusTargetOffset;
			}
		}

        /// <summary>
        /// Gets the current speed scaled by speed curve.
        /// </summary>
        /// <value></value>
        protected float CurrentSpeed {
			// The curve is evaluated on the magnitude and the sign is applied afterwards. Example:
			// position -0.5 on the default ease curve gives -0.5 * MaxSpeed.
			get { return Mathf.Sign (_currentSpeedCurvePosition) * Inertia.SpeedCurve.Evaluate (Mathf.Abs(_currentSpeedCurvePosition)) * Inertia.MaxSpeed; }
		}

		#region editor
        [HideInInspector]
        public int SelectedNode = -1;
		[HideInInspector]
		public int SelectedCameraShot = -1;
		public bool ShowCameraShots = true;
		public bool ShowCameraShotNames = true;
		public bool ShowComposerSettings = true;
		public float CameraShotGizmoScale = 1;
		public bool ShowNodes = true;
		public bool ShowNodeCameraShotMapping = true;

		#endregion

		/// <summary>
		/// Gets the current camera shot, linearly interpolated between multiple camera shots/positions.
		/// </summary>
		public CameraShot CurrentShot {
			get; protected set;
		}

		public override void OnActivate (Camera camera, Transform focusTarget, bool blend)
		{
			// The override is applied before the base call, so the base activation already sees
			// the overridden near plane.
			if (NearClippingPlaneOverride >= 0) {
				_oldNearClippingPlane = camera.nearClipPlane;
				camera.nearClipPlane = NearClippingPlaneOverride;
			}

			base.OnActivate(camera, focusTarget, blend);
		}

		public override void OnDeactivate (Camera camera, Transform focusTarget)
		{
			base.OnDeactivate(camera, focusTarget);

			// This restores the value saved in OnActivate. It is only meaningful if the override
			// was also non-negative at activation.
			if (NearClippingPlaneOverride >= 0 && camera != null) {
				camera.nearClipPlane = _oldNearClippingPlane;
			}
		}
		/// <summary>
		/// Calculates the approximate breaking distance assuming the camera carries on at full speed without
		/// accelerating anymore. Guarantees the camera is able to slow down before the focus target.
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		protected float ApproximateBrakingDistance(float deltaTime) {
			// The current speed is counted once up front, and then again on the loop's first step.
			// Each step then moves the curve position toward zero by deltaTime /
			// DecelerationTimeInSeconds. Example: position 1, deltaTime 0.25 and deceleration time
			// 1 sum the curve at 1, 1, 0.75, 0.5 and 0.25.
			float distance = deltaTime * Inertia.SpeedCurve.Evaluate(Mathf.Abs(_currentSpeedCurvePosition)) * Inertia.MaxSpeed;
			float tempSpeedCurvePosition = Mathf.Abs (_currentSpeedCurvePosition);

			// The deltaTime > 0 check keeps the loop from spinning forever when the frame time is
			// zero.
			while(tempSpeedCurvePosition > 0 && deltaTime > 0) {
				distance += deltaTime * Inertia.SpeedCurve.Evaluate(tempSpeedCurvePosition) * Inertia.MaxSpeed;
				tempSpeedCurvePosition -= deltaTime / Inertia.DecelerationTimeInSeconds;
			}

			return distance;
		}

		/// <summary>
		/// Returns true if using full deceleration, the camera can full slow down before reaching the target.
		/// </summary>
		/// <param name="distance"></param>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		protected bool CanStopAtDistance(float distance, float deltaTime) {
			// True only when the curve position is within one frame's deceleration step of zero.
			// Example: deceleration time 0.5 and deltaTime 0.02 give a step of 0.04. The distance
			// must also be shorter than the speed at that step.
			return Mathf.Abs(_currentSpeedCurvePosition) <= deltaTime / Inertia.DecelerationTimeInSeconds &&
				distance < Inertia.SpeedCurve.Evaluate(Mathf.Abs(deltaTime / Inertia.DecelerationTimeInSeconds)) * Inertia.MaxSpeed;
		}

		/// <summary>
		/// Accelerates the current speed by the positive or negative value given.
		/// </summary>
		/// <param name="timeAndSign"></param>
		protected void Accelerate(float timeAndSign) {
			// A negative product means the input opposes the current direction, so the
			// deceleration time is used. A zero position or zero input counts as accelerating.
			if(_currentSpeedCurvePosition*timeAndSign < 0) {
				_currentSpeedCurvePosition += timeAndSign / Inertia.DecelerationTimeInSeconds;
			} else {
				_currentSpeedCurvePosition += timeAndSign / Inertia.AccelerationTimeInSeconds;
			}
			// The curve position stays within [-1, 1], so the speed curve is only sampled on [0,
			// 1].
			if (_currentSpeedCurvePosition < -1) {
				_currentSpeedCurvePosition = -1;
			}
			if (_currentSpeedCurvePosition > 1) {
				_currentSpeedCurvePosition = 1;
			}
		}

		protected virtual void OnDrawGizmosSelected()
		{

			// Show cameras
			if (ShowCameraShots) {
				foreach (var shot in CameraShots) {
					Matrix4x4 prevMatrix = Gizmos.matrix;
					Gizmos.matrix = Matrix4x4.TRS(shot.Position, shot.Rotation, Vector3.one);
					Gizmos.DrawFrustum (Vector3.zero, shot.FieldOfView, CameraShotGizmoScale, 0, 16f/9f);
					Gizmos.matrix = prevMatrix;
				}
			}

			// Show the linking between nodes
			if (ShowNodeCameraShotMapping) {
				Color oldColor = Gizmos.color;
				Gizmos.color = new Color32 (255, 255, 0, 127);
				for (int i = 0; i < GetNodeCount (); i++) {
					// Each node's camera index must be a valid index into CameraShots, or this
					// indexer throws.
					Gizmos.DrawLine (GetNode (i), CameraShots [GetNodeCameraIndex (i)].Position);
				}
				Gizmos.color = oldColor;
			}
			// Show the frustrum of the cameras, when the correct setting is chosen
			if (ShowComposerSettings) {
				foreach (var shot in CameraShots) {
					float dz = 1f;
					// This is the frustum height at distance 1. Example: a 60 degree field of view
					// gives 2 * tan(30°), about 1.155.
					float dh = 2.0f * Mathf.Tan(shot.FieldOfView * 0.5f * Mathf.Deg2Rad);
					float dw = 16f / 9f;

					Matrix4x4 prevMatrix = Gizmos.matrix;
					Gizmos.matrix = Matrix4x4.TRS(shot.Position, shot.Rotation,
						new Vector3(dh * dw * CameraShotGizmoScale, dh * CameraShotGizmoScale, dz * CameraShotGizmoScale));
					// This shifts the unit square 0..1 so that it sits centred on the view axis.
					Gizmos.matrix *= Matrix4x4.TRS (new Vector3(-0.5f, -0.5f, 0), Quaternion.identity, Vector3.one);

					Color prevColor = Gizmos.color;
					Gizmos.color = Color.white;
					Gizmos.DrawLine (new Vector3 (0, 1, 1), new Vector3 (0, 0, 1));
					Gizmos.DrawLine (new Vector3 (0, 0, 1), new Vector3 (1, 0, 1));
					Gizmos.DrawLine (new Vector3 (1, 0, 1), new Vector3 (1, 1, 1));
					Gizmos.DrawLine (new Vector3 (1, 1, 1), new Vector3 (0, 1, 1));


					if (shot.ComposerSettings != null) {
						// Inner composer boundaries are drawn in red and outer ones in yellow.
						foreach (var isInside in new bool[]{ true, false }) {
							if (isInside) {
								Gizmos.color = Color.red;
							} else {
								Gizmos.color = Color.yellow;
							}
							foreach (var side in Enum.GetValues(typeof(CameraComposerSettings.Side))) {
								CameraComposerSettings.Side sideEnum = (CameraComposerSettings.Side)side;
								if (shot.ComposerSettings.BoundarySet (sideEnum, isInside)) {
									var corners = CameraComposerSettings.Corners (sideEnum);
									Gizmos.DrawLine (
										shot.ComposerSettings.GetCornerPoint (corners [0], 1f, isInside),
										shot.ComposerSettings.GetCornerPoint (corners [1], 1f, isInside));
								}

							}
						}
					}

					Gizmos.color = prevColor;
					Gizmos.matrix = prevMatrix;
				}
			}
		}

		public Vector3 DefaultNodePositionForCameraShot (CameraShot shot)
		{
			RaycastHit hit;
			Vector3 basePoint;
			// The default node position starts from the ground directly below the camera. If
			// nothing is hit, it falls back to the camera position itself.
			if (Physics.Raycast (shot.Position, -Vector3.up, out hit)) {
				basePoint = hit.point;
			} else {
				Debug.Log ("Warning: camera not standing on ground");
				basePoint = shot.Position;
			}
			Vector3 forward = (shot.Rotation * Vector3.forward);
			// The forward vector is flattened onto the horizontal plane. A shot looking straight
			// down normalizes to zero, so the node lands on the base point.
			forward.y = 0;
			forward = forward.normalized;

			// The node is placed six units ahead of the base point, along the flattened view
			// direction.
			return basePoint + 6f * forward;
		}

        public virtual void RecalculateNodes(bool onlyMissingNodes = false)
        { }

        public virtual void ShiftClickNode(int index)
        {}
    }
}
