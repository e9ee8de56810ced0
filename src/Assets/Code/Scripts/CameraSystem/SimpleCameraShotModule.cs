/*
 * Picks camera shots by proximity: each node pairs a position with an index into _cameraShots, and
 * the shot of the valid node nearest the offset focus target becomes CurrentShot. OnActivate picks
 * once and, unless blending, applies it. UpdateCameraModule picks again on each call and applies
 * the shot directly or, with inertia on, moves only part of the way from the camera's current
 * pose. RecalculateNodes keeps a node for each shot, so nodes and shots stay linked by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public class SimpleCameraShotModule : BaseCameraShotModule
    {
        [SerializeField]
        private List<CameraShot> _cameraShots = new List<CameraShot>();

        public List<CameraShotGraph.Node> Nodes = new List<CameraShotGraph.Node>();

        public override List<CameraShot> CameraShots
        {
            get { return _cameraShots; }
            set { _cameraShots = value; }
        }

        public override int GetNodeCount()
        {
            return Nodes.Count;
        }

        /// <summary>
        /// Node accessors index Nodes directly, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Vector3 GetNode(int index)
        {
            return Nodes[index].Position;
        }

        public override void SetNode(int index, Vector3 value)
        {
            Nodes[index].Position = value;
        }

        public override int GetNodeCameraIndex(int nodeIndex)
        {
            return Nodes[nodeIndex].CameraShotIndex;
        }

        public override void AddNode(Vector3 position, int cameraShotIndex)
        {
            Nodes.Add(new CameraShotGraph.Node(position, cameraShotIndex));
        }

        // the shot of the node closest to the focus target is the wanted one
        private CameraShot GetClosestShot(Vector3 targetPoint)
        {
            // Nodes whose index falls outside _cameraShots are skipped, and because the test is
            // strict less-than, the first of equally near nodes wins; nodes for shot 1 at distance
            // 3 and shot 0 at distance 5 give shot 1.
            CameraShot closestShot = null;
            float closestDistance = float.MaxValue;
            foreach (var node in Nodes)
            {
                if (node.CameraShotIndex < 0 || node.CameraShotIndex >= _cameraShots.Count)
                {
                    continue;
                }
                float distance = Vector3.Distance(node.Position, targetPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestShot = _cameraShots[node.CameraShotIndex];
                }
            }

            // When no node is usable, for example with an empty Nodes list, the first shot is the
            // fallback; with no shots at all the result is null.
            if (closestShot == null && _cameraShots.Count > 0)
            {
                closestShot = _cameraShots[0];
            }
            return closestShot;
        }

        public override void OnActivate(Camera camera, Transform focusTarget, bool blend)
        {
            base.OnActivate(camera, focusTarget, blend);

            UpdateFocusTargetPositionWithOffset(focusTarget);
            // Starts the speed curve at its beginning, so inertia ramps up again after each
            // activation.
            _currentSpeedCurvePosition = 0;

            var shot = GetClosestShot(_focusTargetPositionWithOffset);
            if (camera != null && shot != null)
            {
                CurrentShot = new CameraShot(shot);
                if (!blend)
                {
                    // With blend set, the camera is left untouched here and only CurrentShot is
                    // prepared.
                    CameraShot.ApplyToCamera(camera, CurrentShot);
                }
            }
        }

        public override void UpdateCameraModule(float deltaTime, Camera camera, Transform focusTarget)
        {
            if (camera == null)
            {
                return;
            }

            UpdateFocusTargetPositionWithOffset(focusTarget);
            var shot = GetClosestShot(_focusTargetPositionWithOffset);
            if (shot == null)
            {
                return;
            }
            // CurrentShot is rebuilt from the chosen shot on every call, so the interpolation
            // below starts from the shot's own values and not from last frame's result.
            CurrentShot = new CameraShot(shot);

            if (Inertia.UseInertia)
            {
                float distance = Vector3.Distance(camera.transform.position, CurrentShot.Position);

                // Once the camera can stop within the remaining distance, the speed curve resets
                // and the full shot is applied unchanged.
                if (CanStopAtDistance(distance, deltaTime))
                {
                    _currentSpeedCurvePosition = 0;
                }
                else
                {
                    // Accelerates while farther away than the braking distance and decelerates
                    // inside it, never going below the curve's start.
                    float minDistanceToStop = ApproximateBrakingDistance(deltaTime);
                    if (distance > minDistanceToStop)
                    {
                        Accelerate(deltaTime);
                    }
                    else
                    {
                        Accelerate(-deltaTime);
                    }
                    if (_currentSpeedCurvePosition < 0)
                    {
                        _currentSpeedCurvePosition = 0;
                    }

                    // rotation and field of view follow the position, so the camera glides into the new shot
                    float step = deltaTime * CurrentSpeed;
                    if (step < distance)
                    {
                        // Moves the fraction step/distance of the way: distance 4, speed 2 and
                        // deltaTime 0.5 give step 1 and t 0.25; a step that reaches the distance
                        // applies the shot fully.
                        float t = step / distance;
                        CurrentShot.Position = Vector3.Lerp(camera.transform.position, CurrentShot.Position, t);
                        CurrentShot.Rotation = Quaternion.Slerp(camera.transform.rotation, CurrentShot.Rotation, t);
                        CurrentShot.FieldOfView = Mathf.Lerp(camera.fieldOfView, CurrentShot.FieldOfView, t);
                    }
                }
            }

            CameraShot.ApplyToCamera(camera, CurrentShot);
        }

        public override void RecalculateNodes(bool onlyMissingNodes = false)
        {
            // Every shot index gets a node. Existing nodes for it are reset to the default
            // position unless onlyMissingNodes is set, shots without a node get a new one, and
            // nodes pointing outside the shot list are left alone.
            for (int i = 0; i < _cameraShots.Count; i++)
            {
                bool foundNode = false;
                foreach (var node in Nodes)
                {
                    if (node.CameraShotIndex == i)
                    {
                        foundNode = true;
                        if (!onlyMissingNodes)
                        {
                            node.Position = DefaultNodePositionForCameraShot(_cameraShots[i]);
                        }
                    }
                }
                if (!foundNode)
                {
                    AddNode(DefaultNodePositionForCameraShot(_cameraShots[i]), i);
                }
            }
        }
    }
}
