/*
 * Defines path nodes, a path built from nav-mesh points, and a controller that walks the actor
 * along such a path. Path.Create turns corner points into WalkNodes and pushes the points that lie
 * close to a nav-mesh edge away from it. SnapPointToPath projects a position onto the nearest
 * segment and measures the remaining distance and a look-ahead point. PathMovementController calls
 * it each frame: it steers toward the look-ahead point and reports completion once the remaining
 * 2D distance drops under its threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using UnityEngine.AI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    /// <summary>
    /// Plain position target with no rotation requirement; exact arrival is optional.
    /// </summary>
    public class WalkNode : IPathNode
    {
        private Vector3 _position;
        private bool _requireExactPosition;

        public WalkNode(Vector3 pos, bool requireExactPosition = false)
        {
            _position = pos;
            _requireExactPosition = requireExactPosition;
        }

        public float Distance(Vector3 pos)
        {
            return Path.Distance(pos, _position);
        }

        public Vector3 TargetPosition
        {
            get { return _position; }
        }

        public bool HasTargetRotation
        {
            get { return false; }
        }

        public Quaternion TargetRotation
        {
            get { return Quaternion.identity; }
        }

        public bool RequireExactPosition
        {
            get { return _requireExactPosition; }
        }

        public bool RequireExactRotation
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Same as WalkNode. As the first node of a path it makes PathMovementController pass false as
    /// the third MovementValues argument while the actor is on the first segment.
    /// </summary>
    public class MoveToNavMeshNode : WalkNode
    {
        public MoveToNavMeshNode(Vector3 pos, bool requireExactPosition = false) : base(pos, requireExactPosition)
        {
        }
    }

    /// <summary>
    /// Target that requires both exact position and exact rotation.
    /// </summary>
    public class WalkAndTurnNode : IPathNode
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public WalkAndTurnNode(Vector3 pos, Quaternion rot)
        {
            Position = pos;
            Rotation = rot;
        }

        public float Distance(Vector3 pos)
        {
            return Path.Distance(pos, Position);
        }

        public Vector3 TargetPosition
        {
            get { return Position; }
        }

        public bool HasTargetRotation
        {
            get { return true; }
        }

        public Quaternion TargetRotation
        {
            get { return Rotation; }
        }

        public bool RequireExactPosition
        {
            get { return true; }
        }

        public bool RequireExactRotation
        {
            get { return true; }
        }
    }

    public class Path
    {
        public List<IPathNode> Nodes = new List<IPathNode>();

        public Path()
        {
        }

        /// <summary>
        /// Ignores height differences under 0.5. With a horizontal gap of 3, heights 0 and 0.4 give
        /// 3, while heights 0 and 0.6 give sqrt(9.36).
        /// </summary>
        public static float Distance(Vector3 point1, Vector3 point2)
        {
            if (Mathf.Abs(point1.y - point2.y) < 0.5f)
                point1.y = point2.y;
            return Vector3.Distance(point1, point2);
        }

        public void JoinFront(IPathNode node)
        {
            Nodes.Insert(0, node);
        }

        public void JoinBack(IPathNode node)
        {
            Nodes.Add(node);
        }

        /// <summary>
        /// Every point except the last is checked against the nearest nav-mesh edge. A point within
        /// offsetValue of an edge moves offsetValue along the edge normal, or to the midpoint with
        /// the hit if a nav-mesh raycast to the moved point is blocked. The final point is added
        /// unchanged, and an empty array gives an empty path.
        /// </summary>
        public static Path Create(Vector3[] nodes, float offsetValue = 0.2f)
        {
            var path = new Path();
            var tempNodes = new Queue<Vector3>(nodes);

            NavMeshHit closestEdge;
            while (tempNodes.Count > 1)
            {
                var node = tempNodes.Dequeue();
                if (offsetValue != 0.0f &&
                    NavMesh.FindClosestEdge(node, out closestEdge, NavMesh.AllAreas) &&
                    Vector3.Distance(closestEdge.position, node) <= offsetValue)
                {
                    var newNode = node + (offsetValue * closestEdge.normal);
                    NavMeshHit newClosestEdge;

                    if (NavMesh.Raycast(node, newNode, out newClosestEdge, NavMesh.AllAreas))
                    {
                        node = 0.5f * (node + newClosestEdge.position);
                    }
                    else
                    {
                        node += (offsetValue * closestEdge.normal);
                    }

                }
                path.Nodes.Add(new WalkNode(node));
            }
            if (tempNodes.Count > 0)
            {
                path.Nodes.Add(new WalkNode(tempNodes.Dequeue()));
            }

            return path;
        }

        /// <summary>
        /// Sums horizontal segment lengths only, so slopes add nothing.
        /// </summary>
        public float Length
        {
            get
            {
                float result = 0;
                for (int i = 1; i < Nodes.Count; ++i)
                {
                    var v = Nodes[i].TargetPosition - Nodes[i - 1].TargetPosition;
                    v.y = 0;
                    result += v.magnitude;
                }
                return result;
            }
        }

        // - Find node
        // + return nextNode or null
        public IPathNode GetNextNode(IPathNode node)
        {
            var idx = Nodes.IndexOf(node);
            if (idx >= 0 && (idx + 1) < Nodes.Count)
            {
                return Nodes[idx + 1];
            }
            return null;
        }

        /// <summary>
        /// Returns the start node of the segment nearest pos, or null for an empty path.
        /// </summary>
        public IPathNode GetNextNode(Vector3 pos)
        {
            var p = SnapPointToPath(pos);
            if (p.NodeIndex < Nodes.Count)
                return Nodes[p.NodeIndex];
            return null;
        }

        /// <summary>
        /// Projects point onto the segment, clamping the projection to its ends. A zero-length
        /// segment returns its start.
        /// </summary>
        private Vector3 SnapPointToLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            if (lineStart == lineEnd)
                return lineStart;
            var n = lineEnd - lineStart;
            var k = Vector3.Dot(n, (point - lineStart)) / (n.sqrMagnitude);
            return lineStart + n * Mathf.Clamp01(k);
        }

        public struct SnapResult
        {
            public Vector3 Position;
            public Vector3 AheadPosition;
            public float DistanceToPath;
            public float DistanceToGoal;
            public float DistanceToGoal2D;
            public int NodeIndex;
            public int AheadIndex;
        }

        /// <summary>
        /// The first loop keeps the closest segment, starting from the distance to node 0. The
        /// second loop walks from the snapped point to the end, summing 3D and 2D remaining length
        /// and placing AheadPosition aheadDistance along the path. For nodes
        /// (0,0,0),(2,0,0),(4,0,0), pos (0.5,0,1) and aheadDistance 1, this gives Position
        /// (0.5,0,0), AheadPosition (1.5,0,0), AheadIndex 0 and DistanceToGoal 3.5.
        /// </summary>
        public SnapResult SnapPointToPath(Vector3 pos, float aheadDistance = 0)
        {
            var res = new SnapResult();
            var n = Nodes.Count;
            if (n == 0)
                return res;
            res.Position = Nodes[0].TargetPosition;
            res.DistanceToPath = Nodes[0].Distance(pos);
            res.AheadPosition = res.Position;
            if (n == 1)
            {
                res.DistanceToGoal = 0.0f;
                res.DistanceToGoal2D = 0.0f;
                return res;
            }
            for (int i = 0; i < Nodes.Count - 1; ++i)
            {
                var p = SnapPointToLine(pos, Nodes[i].TargetPosition, Nodes[i + 1].TargetPosition);
                var dist = (p - pos).magnitude;
                if (dist < res.DistanceToPath)
                {
                    res.Position = p;
                    res.DistanceToPath = dist;
                    res.NodeIndex = i;
                }
            }
            var curPos = res.Position;
            for (int i = res.NodeIndex; i < Nodes.Count - 1; ++i)
            {
                var v = Nodes[i + 1].TargetPosition - curPos;
                var d = v.magnitude;
                // After the look-ahead point is placed, aheadDistance becomes 0 and later segments
                // only add to the goal distances.
                if (aheadDistance > 0 && (aheadDistance <= d))
                {
                    res.AheadIndex = i;
                    res.AheadPosition = curPos + aheadDistance * v.normalized;
                    aheadDistance = 0.0f;
                }
                else
                    aheadDistance -= d;
                res.DistanceToGoal += d;
                v.y = 0;
                res.DistanceToGoal2D += v.magnitude;
                curPos = Nodes[i + 1].TargetPosition;
            }
            // If the look-ahead reaches past the end, it is clamped to the last node.
            if (aheadDistance > 0.0f)
            {
                res.AheadIndex = Nodes.Count - 1;
                res.AheadPosition = Nodes[Nodes.Count - 1].TargetPosition;
            }
            return res;
        }
    }


    public class PathMovementController : BaseMovementController, IMovementController
    {
        Path _path;
        IPathNode _currentNode;
        private float _distanceThreshold;

        // Allow strafing off path
        private bool _pivotEnabled;
        /// <summary>
        /// Lower bound for the completion threshold; Start(path, 0.1) uses 0.25.
        /// </summary>
        private float MinDistanceThreshold = 0.25f;

        public PathMovementController(Transform actor, bool pivotEnabled)
            : base(actor, true, true, 2.5f, 1.0f)
        {
            _pivotEnabled = pivotEnabled;
        }

        public bool Requested
        {
            get { return _path != null; }
        }

        public void Start(Path path, float distanceThreshold)
        {
            this._path = path;
            this._distanceThreshold = System.Math.Max(MinDistanceThreshold, distanceThreshold);
        }

        public void Abort()
        {
            GizmoUtil.Clear();
            this._path = null;
        }

        /// <summary>
        /// Needs a path with at least one node, because Nodes[res.AheadIndex] is indexed directly.
        /// It steers toward the point 1 unit ahead on the path, converted to local space and
        /// flattened. Pivoting is allowed only while more than 1 unit of 2D path remains.
        /// </summary>
        protected override MovementValues CalculateLocalTarget(float deltaTime)
        {
            FixedTargetRotation = null;  // ignore other movement controllers' directions
            var res = _path.SnapPointToPath(_actor.position, 1.0f);
            _currentNode = _path.Nodes[res.AheadIndex];
            var walkAtStart = false;
            if (res.NodeIndex == 0 && _path.Nodes[0] is MoveToNavMeshNode)
            {
                walkAtStart = true;
            }

            GizmoUtil.AddGizmo(new PointGizmo(_currentNode.TargetPosition, Color.green, "targetNode", 0.1f));
            var dir = res.AheadPosition - _actor.position;
            dir = _actor.InverseTransformDirection(dir);
            dir.y = 0;
            var usePivot = _pivotEnabled && (res.DistanceToGoal2D > 1.0f);
            return new MovementValues(true, usePivot, !walkAtStart, dir, dir, true);
        }


        /// <summary>
        /// Returns true when there is no path or when the remaining 2D distance, measured after
        /// this frame's move, is below the threshold.
        /// </summary>
        public bool UpdateState(CharacterVisualState state, float deltaTime)
        {
            // CLEAR BEFORE WE DRAW ANYTHING
            GizmoUtil.Clear();

            if (_path == null)
                return true;

            state.Status = CharacterVisualStatusEffect.None;

            var result = CalculateLocalTarget(deltaTime);
            UpdateState(state, result, deltaTime);

            for (int i = 0; i < _path.Nodes.Count; ++i)
            {
                var node = _path.Nodes[i];
                GizmoUtil.AddGizmo(new PointGizmo(node.TargetPosition, Color.blue, $"{i}: {node.GetType()}", 0.1f));
            }

            var ret = _path.SnapPointToPath(_actor.position, 1.0f);
            return ret.DistanceToGoal2D < _distanceThreshold;
        }
    }
}
