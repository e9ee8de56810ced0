using System.Linq;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem {
	/// <summary>
	/// The advanced camera shot module implements shot logic using the support of graphs (<see cref="CameraShotGraph"/>) 
	/// that connect each shot to one or more other ones.
	/// </summary>
	public class AdvancedCameraShotModule : BaseCameraShotModule
	{
		public bool ShowEdges = true;
		public bool ShowTriangles = true;

		/// <summary>
		/// The shot graph is used to decide how the camera should move if the focus target moves around. Each node
		/// represents a camera shot being active if the focus target is closest to it. However, it also defines 
		/// connections (edges) between shots that can be used for interpolation.
		/// </summary>
		public CameraShotGraph CameraShotGraph = new CameraShotGraph();

		/// <summary>
		/// Stores the available camera shots defined by the graph. Increasing the number of shots will generate nodes once the module
		/// is activated.
		/// </summary>
		public override System.Collections.Generic.List<CameraShot> CameraShots
		{
			get { return CameraShotGraph.CameraShots; }
			set { CameraShotGraph.CameraShots = value; }
		}

		/// <summary>
		/// Returns the number of nodes in the graph.
		/// </summary>
		/// <returns></returns>
		public override int GetNodeCount()
		{
			return CameraShotGraph.Nodes.Count();
		}

		/// <summary>
		/// Gets the position of a node.
		/// </summary>
		/// <returns>The node.</returns>
		/// <param name="index">Index.</param>
		public override Vector3 GetNode(int index)
		{
			return CameraShotGraph.Nodes[index].Position;
		}

		/// <summary>
		/// Sets the position of a node.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="value">Value.</param>
		public override void SetNode(int index, Vector3 value)
		{
			CameraShotGraph.Nodes[index].Position = value;
		}

		/// <summary>
		/// Gets the index of the camera shot that is closest to the specified node.
		/// </summary>
		/// <returns>The node camera index.</returns>
		/// <param name="nodeIndex">Node index.</param>
		public override int GetNodeCameraIndex(int nodeIndex)
		{
			return CameraShotGraph.Nodes[nodeIndex].CameraShotIndex;
		}

		/// <summary>
		/// Adds a node that maps to the specified camera shot.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="cameraShotIndex">Camera shot index.</param>
		public override void AddNode(Vector3 position, int cameraShotIndex)
		{
			CameraShotGraph.Nodes.Add(new CameraShotGraph.Node(position, cameraShotIndex));
		}

		/// <summary>
		/// Positions and rotates the specified camera based on the graph.
		/// </summary>
		/// <param name="camera">Camera.</param>
		/// <param name="focusTarget">Focus target.</param>
		/// <param name="blend">Blend.</param>
		public override void OnActivate (Camera camera, Transform focusTarget, bool blend)
		{
			base.OnActivate(camera, focusTarget, blend);

			UpdateFocusTargetPositionWithOffset (focusTarget);

			//Initialize camera position and orientation
			if(camera != null && focusTarget != null)
			{
				CurrentShot = CameraShotGraph.GetLerpedShot(_focusTargetPositionWithOffset);

				if(!blend)
				{
					CameraShot.ApplyToCamera(camera, CurrentShot);
				}
			}
            
        }

        /// <summary>
        /// Positions and rotates the specified camera based on the graph.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="camera">Camera.</param>
        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
		{

            if (camera != null)
			{
				UpdateFocusTargetPositionWithOffset (focusTarget);
				CurrentShot = CameraShotGraph.GetLerpedShot(_focusTargetPositionWithOffset);

				if(Inertia.UseInertia) {
					float distance = Vector3.Distance (camera.transform.position, CurrentShot.Position);

					if(CanStopAtDistance (distance, deltaTime)) {
						_currentSpeedCurvePosition = 0;
					} else {
						float minDistanceToStop = ApproximateBrakingDistance (deltaTime);
						if (distance > minDistanceToStop) {
							Accelerate (deltaTime);
						} else {
							Accelerate (-deltaTime);
						}
						if (_currentSpeedCurvePosition < 0) {
							_currentSpeedCurvePosition = 0;
						}

						CurrentShot.Position = camera.transform.position +
							deltaTime * CurrentSpeed *
							(CurrentShot.Position - camera.transform.position).normalized;
					}
				}

				CameraShot.ApplyToCamera(camera, CurrentShot);
			}
		}

		protected override void OnDrawGizmosSelected()
		{
			base.OnDrawGizmosSelected();

			if (ShowEdges) {
				// Draw edges
				foreach (var edge in CameraShotGraph.Edges) {
					var node1 = CameraShotGraph.Nodes [edge.NodeIndex1].Position;
					var node2 = CameraShotGraph.Nodes [edge.NodeIndex2].Position;

					Gizmos.DrawLine (node1, node2);

					Color oldColor = Gizmos.color;
					Gizmos.color = new Color32 (0, 255, 255, 127);
                    Gizmos.DrawLine (node1, node1 + edge.Node1Normal);
					Gizmos.DrawLine (node2, node2 + edge.Node2Normal);
					Gizmos.color = oldColor;
				}
			}

			if (ShowTriangles) {
				// Draw triangles
				foreach (var triangle in CameraShotGraph.Triangles) {
					Gizmos.DrawLine (CameraShotGraph.Nodes [triangle.NodeIndex1].Position, CameraShotGraph.Nodes [triangle.NodeIndex2].Position);
					Gizmos.DrawLine (CameraShotGraph.Nodes [triangle.NodeIndex1].Position, CameraShotGraph.Nodes [triangle.NodeIndex3].Position);
					Gizmos.DrawLine (CameraShotGraph.Nodes [triangle.NodeIndex2].Position, CameraShotGraph.Nodes [triangle.NodeIndex3].Position);
				}
			}
		}

		private void RecalculateFocusPoint(int cameraShotIndex, int nodeIndex) {
			// just clone the camera shot position and rotation to create the node position
			CameraShotGraph.Nodes [nodeIndex].Position = DefaultNodePositionForCameraShot(CameraShotGraph.CameraShots[cameraShotIndex]);
			CameraShotGraph.Nodes [nodeIndex].CameraShotIndex = cameraShotIndex;
		}

		public override void RecalculateNodes(bool onlyMissingNodes = false)
		{
			for(int i = 0; i < CameraShotGraph.CameraShots.Count; i++) {
				// Try to find a node for the camera shot
				bool foundNode = false;
				for(int j = 0; j < CameraShotGraph.Nodes.Count; j++) {
					if(CameraShotGraph.Nodes[j].CameraShotIndex == i) {
						foundNode = true;
						if (!onlyMissingNodes) {
							//Recalculate node position
							RecalculateFocusPoint (i, j);
						}
					}
				}
				//Create a node if necessary
				if(!foundNode) {
					CameraShotGraph.Nodes.Add (new CameraShotGraph.Node (default(Vector3), 0));
                    //Recalculate node position
                    RecalculateFocusPoint (i, CameraShotGraph.Nodes.Count-1);
				}
			}
		}

		public override void ShiftClickNode(int index)
		{
			base.ShiftClickNode(index);

			CameraShotGraph.ToggleEdge(SelectedNode, index);
		}
	}
}
