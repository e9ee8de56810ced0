/*
 * Drives a character along a Path. Each frame the actor is snapped to the path, the node ahead
 * becomes the current target, and the steering toward it goes to the base UpdateState as
 * MovementValues. Once the actor is near the final node and roughly facing its rotation, a
 * matching phase starts. During matching the actor transform is moved and turned directly,
 * shrinking its offset from the path and from the node rotation over FullMatchDuration seconds.
 * Start must supply a path before UpdateState does anything, and Abort clears it.
 */
using UnityEngine;
using UnityEngine.AI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public class AccuratePathMovementController : BaseMovementController, IMovementController
    {
        private Path _path;
        private IPathNode _currentNode;
        private Vector3 _startMatchPos;
        private Quaternion _startMatchRot;
        private bool _pivotEnabled;
        private bool _reachedTarget;

        /// <summary>
        /// Elapsed matching time in seconds; a negative value means matching has not started, which
        /// is why Start resets it to -1 for each new path.
        /// </summary>
        private float _matchDuration = -1;
        private float _startDistanceToPath;
        private float _startDistanceOnPath;

        public float FullMatchDuration = 2.0f;
        public float StartMatchingDistance = 1.0f;
        public float StartMatchingAngle = 90.0f;

        /// <summary>
        /// The base always gets side step and pivot on; pivotEnabled is kept separately and decides
        /// whether the returned MovementValues ask for a pivot turn.
        /// </summary>
        public AccuratePathMovementController(Transform actor, bool pivotEnabled)
            : base(actor, true, true, 2.5f, 1.0f)
        {
            _pivotEnabled = pivotEnabled;
        }

        public bool Requested
        {
            get
            {
                return _path != null;
            }
        }

        public void Start(Path path)
        {
            _matchDuration = -1f;
            _path = path;
            _reachedTarget = false;
        }

        public void Abort()
        {
            GizmoUtil.Clear();
            _path = null;
        }

        protected override MovementValues CalculateLocalTarget(float deltaTime)
        {
            var snappedTarget = _path.SnapPointToPath(_actor.position, 1f);
            _currentNode = _path.Nodes[snappedTarget.AheadIndex];
            var pivotEnabled = false;
            // On the first segment of a path that begins with a MoveToNavMeshNode, this local flag
            // only stops the returned values from requesting navmesh constraint; it has no effect
            // on pivoting.
            if (snappedTarget.NodeIndex == 0)
            {
                if (_path.Nodes[0] is MoveToNavMeshNode)
                    pivotEnabled = true;
            }

            bool setTrackingTargetActivated = false;
            NavMeshHit hit;
            // check if the target is on the navmesh, if yes we will set a custom target for smooth movement
            if (NavMesh.SamplePosition(_currentNode.TargetPosition, out hit, MAX_CONSTRAIN_DISTANCE, NavMesh.AllAreas))
            {
                var hitP = hit.position - _currentNode.TargetPosition;
                hitP.y = 0;

                if (hitP.magnitude < 0.5f * StartMatchingDistance)
                {
                    setTrackingTargetActivated = true;
                }
            }

            // Matching starts at most once per path, since _matchDuration stays non-negative
            // afterwards; the offsets taken here become the denominators of the caps below.
            if (_matchDuration < 0 && StartMatching(snappedTarget))
            {
                _matchDuration = 0f;
                _startMatchPos = _actor.position;
                _startMatchRot = _actor.rotation;
                _startDistanceToPath = snappedTarget.DistanceToPath;
                _startDistanceOnPath = Vector3.Distance(snappedTarget.AheadPosition, snappedTarget.Position);
            }

            if (_matchDuration >= 0)
            {
                _matchDuration += Time.deltaTime;

                var currentDistanceOnPath = Vector3.Distance(snappedTarget.AheadPosition, snappedTarget.Position);
                var currentMatch = _matchDuration / FullMatchDuration;
                // Share of the along-path distance covered since matching began, e.g. a start of
                // 1.0 and 0.4 remaining gives 0.6.
                var minimalCurrentMatch = 1 - currentDistanceOnPath / _startDistanceOnPath;

                var currentCatchup = 0f;
                // avoid jumping
                if (minimalCurrentMatch > currentMatch)
                {
                    currentCatchup = minimalCurrentMatch;
                    // If the actor advanced faster than the timer, the timer jumps ahead: 0.5 s
                    // into a 2 s match (0.25) with a minimal match of 0.6 becomes 1.2 s, and
                    // reaching the ahead point sets exactly FullMatchDuration, which ends
                    // matching.
                    _matchDuration = minimalCurrentMatch * FullMatchDuration;
                }
                else
                {
                    currentCatchup = currentMatch;
                }
                // fix imprecisions:
                currentCatchup = Mathf.Clamp01(currentCatchup);

                // first step: match char position with path
                if (currentDistanceOnPath > (1 - currentCatchup) * _startDistanceOnPath)
                    currentDistanceOnPath = (1 - currentCatchup) * _startDistanceOnPath;

                var snappedPos = Vector3.zero;
                if (currentDistanceOnPath == 0 || snappedTarget.Position == snappedTarget.AheadPosition)
                    snappedPos = snappedTarget.AheadPosition;
                else
                    snappedPos = snappedTarget.AheadPosition + currentDistanceOnPath * (snappedTarget.Position - snappedTarget.AheadPosition).normalized;


                // The actor is held within (1 - catch-up) of its starting offset from the path, so
                // at full catch-up it sits on the path point.
                var currentDistanceToPath = Vector3.Distance(snappedPos, _actor.position);
                if (currentDistanceToPath > (1 - currentCatchup) * _startDistanceToPath)
                    currentDistanceToPath = (1 - currentCatchup) * _startDistanceToPath;

                var pos = Vector3.zero;
                if (currentDistanceToPath == 0 || _actor.position == snappedPos)
                    pos = snappedPos;
                else
                    pos = snappedPos + currentDistanceToPath * (_actor.position - snappedPos).normalized;

                _actor.position = pos;

                // second step: match with node
                // raise current match with smoothstep to get smoother result (hide point between movecontroller start traking and final point)
                var matchRot = Mathf.SmoothStep(0, 1, currentCatchup);

                // Rotation caps the actor's angle to the node at (1 - smoothed match) of the
                // starting angle, e.g. 60 degrees with catch-up 0.5 (smoothstep 0.5) allows at
                // most 30; RotateTowards then turns from the node rotation toward the actor's by
                // that cap.
                var currentYawRotation = Quaternion.Angle(_startMatchRot, _currentNode.TargetRotation);
                var currentCharRotation = Quaternion.Angle(_actor.rotation, _currentNode.TargetRotation);

                if (currentCharRotation > (1 - matchRot) * currentYawRotation)
                    currentCharRotation = (1 - matchRot) * currentYawRotation;

                var rot = Quaternion.identity;
                if (currentCharRotation == 0 || _currentNode.TargetRotation == _actor.rotation)
                {
                    rot = _currentNode.TargetRotation;

                }
                else
                    rot = Quaternion.RotateTowards(_currentNode.TargetRotation, _actor.rotation, currentCharRotation);

                _actor.rotation = rot;

                // Unity's == on vectors and quaternions tolerates tiny differences, so this fires
                // once the actor effectively holds the node pose.
                if (_actor.position == _currentNode.TargetPosition && _actor.rotation == _currentNode.TargetRotation)
                {
                    _reachedTarget = true;
                }
            }

            if (_currentNode.HasTargetRotation)
                FixedTargetRotation = _currentNode.TargetRotation;
            else
                FixedTargetRotation = null;

            GizmoUtil.AddGizmo(new PointGizmo(_currentNode.TargetPosition, Color.green, "targetNode", 0.1f));
            Vector3 localTarget = snappedTarget.AheadPosition - _actor.position;
            localTarget = _actor.InverseTransformDirection(localTarget);
            localTarget.y = 0;

            bool pivotEnabled2 = _pivotEnabled && snappedTarget.DistanceToGoal2D > 1;

            // Constraint is requested only before matching, when the node lies near the navmesh
            // and the local flag is off; during matching the base therefore neither pulls the
            // actor to the navmesh nor clips its target.
            return new MovementValues(true, pivotEnabled2, _matchDuration < 0 && setTrackingTargetActivated && !pivotEnabled, localTarget, localTarget);
        }

        /// <summary>
        /// Matching needs the goal within StartMatchingDistance in 2D, the node ahead to be the
        /// last node, and the actor's rotation within StartMatchingAngle of that node's rotation.
        /// </summary>
        private bool StartMatching(Path.SnapResult snappedTarget)
        {
            if (snappedTarget.DistanceToGoal2D > StartMatchingDistance)
                return false; // too far away

            if (snappedTarget.AheadIndex < _path.Nodes.Count - 1)
                return false; //no matching on predetermined moves, only MoveToNode

            _currentNode = _path.Nodes[snappedTarget.AheadIndex];

            var currentYawRotation = Quaternion.Angle(_currentNode.TargetRotation, _actor.rotation);
            if (currentYawRotation > StartMatchingAngle)
                return false; // too change of angle

            return true;
        }

        /// <summary>
        /// Returns true when there is nothing left to do: no path, the node pose reached, or the
        /// match timer at or past FullMatchDuration.
        /// </summary>
        public bool UpdateState(CharacterVisualState state, float deltaTime)
        {
            GizmoUtil.Clear();
            if (_path == null)
                return true;

            state.Status = CharacterVisualStatusEffect.None;
            var move = CalculateLocalTarget(deltaTime);

            UpdateState(state, move, deltaTime);

            for (int i = 0; i < _path.Nodes.Count; i++)
            {
                var node = _path.Nodes[i];

                GizmoUtil.AddGizmo(new PointGizmo(node.TargetPosition, Color.blue, i + ": " + node.GetType(), 0.1f));
            }

            return _reachedTarget || _matchDuration >= FullMatchDuration;
        }
    }
}
