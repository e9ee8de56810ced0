/*
 * Turns a MovementValues produced by a derived controller into animation values on
 * CharacterVisualState. A derived class calls the protected UpdateState, which first eases the
 * actor onto the nearest navmesh point. If constraint is requested, it then clips the target
 * against navmesh edges and the obstacle spheres of other controllers. From the adjusted target it
 * derives walk, direction and side-step values through braking estimates and rate-limited
 * smoothing, possibly choosing a pivot turn. State kept across frames includes the constraint
 * progress, the direction smoothing velocity and the FixedTargetRotation set by derived classes.
 */
using UnityEngine;
using UnityEngine.AI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public abstract class BaseMovementController
    {
        /// <summary>
        /// Result of ObstacleRaycast; when nothing is hit, Distance holds the full source-to-target
        /// length.
        /// </summary>
        protected struct ObstacleHit
        {
            public bool Hit;
            public Vector3 Position;
            public Vector3 Normal;
            public float Distance;

            public ObstacleHit(bool hit, Vector3 position = default(Vector3), Vector3 normal = default(Vector3), float distance = 0)
            {
                Hit = hit;
                Position = position;
                Normal = normal;
                Distance = distance;
            }
        }

        /// <summary>
        /// Search radius for navmesh sampling in the navmesh constraint and wall handling.
        /// </summary>
        public const float MAX_CONSTRAIN_DISTANCE = 2.0f;

        protected Transform _actor;

        protected bool _useSideStep;
        protected bool _usePivot;

        protected Vector3? FixedTargetPoint;
        /// <summary>
        /// When set, UpdateState blends the facing toward this rotation's forward as the target
        /// gets closer than StartRotationDistance.
        /// </summary>
        protected Quaternion? FixedTargetRotation;

        #region parameter

        private float _cornerAvoidDistance = 0.3f;

        // if closer as StartRotationDistance and a target rotation exists, it will rotate the local target adapted to the target rotation
        protected float StartRotationDistance = 0.4f;

        /// <summary>
        /// Along walls, a heading within 90 minus this angle of the wall normal (30 degrees by
        /// default, since sin 60 is about 0.87) counts as facing the wall.
        /// </summary>
        public static float SlideAngle = 60.0f;

        /// <summary>
        /// Serves both as the time to finish constraining and as the distance recorded when no
        /// navmesh point is found.
        /// </summary>
        private const float CONSTRAIN_TO_NAVMESH_TIME = 1f;

        /// <summary>
        /// Distance to the navmesh recorded when a constraint cycle starts; it sets both the pull
        /// speed and the shrinking cap.
        /// </summary>
        private float _constrainToNavMeshDistance;

        #endregion

        #region calculate

        public GizmoUtil GizmoUtil = new GizmoUtil(null);

        protected float _maxSpeedLimitation = 1.0f;

        private float _maxPathDifference = 2.0f;

        private float _sideStepMaxDirectionChange = 45.0f;

        private float _magicNumber = 1;

        private float _smoothWalk;

        private float _directionSmoothTime = 0.15f;
        /// <summary>
        /// SmoothDamp velocity carried between calls to SmoothDirection.
        /// </summary>
        private float _smoothDirection;

        private float _sideStepFactor = 2.0f;
        #endregion

        public BaseMovementController(Transform actor, bool useSideStep, bool usePivot, float charForwardSpeed = 2.5f, float charSideSpeed = 1.0f)
        {
            _actor = actor;
            CharForwardSpeed = charForwardSpeed;
            CharSideSpeed = charSideSpeed;

            _useSideStep = useSideStep;
            _usePivot = usePivot;
        }

        protected abstract MovementValues CalculateLocalTarget(float deltaTime);

        public float CharForwardSpeed { get; private set; }
        public float CharSideSpeed { get; private set; }

        protected virtual float _brakeFactor
        {
            get { return 3.0f; }
        }
        protected virtual float _accelerateFactor
        {
            get { return 1.0f; }
        }
        public virtual float MaxSpeedLimitation
        {
            get { return _maxSpeedLimitation; }
            set { _maxSpeedLimitation = value; }
        }

        /// <summary>
        /// When the straight navmesh ray to the target hits an edge more than
        /// noAvoidanceAngleInDegrees off head-on, a navmesh path is computed. If that path has a
        /// corner and is at most _maxPathDifference longer than the straight line, target and
        /// facing are turned toward its first corner.
        /// </summary>
        protected virtual void AvoidObstacles(MovementValues values, float noAvoidanceAngleInDegrees)
        {
            var localTarget = values.LocalTarget;
            var dir = _actor.forward * localTarget.z + _actor.right * localTarget.x;
            var target = _actor.position + dir;


            GizmoUtil.AddGizmo(new PointGizmo(target, Color.blue, "target", 0.1f));

            NavMeshHit hit;
            if (NavMesh.Raycast(_actor.position, target, out hit, NavMesh.AllAreas))
            {
                // Only hits with an area mask of zero count as blockers.
                if (hit.mask == 0)
                {
                    if (Vector3.Angle(-hit.normal, dir) > noAvoidanceAngleInDegrees)
                    {
                        var navPath = new NavMeshPath();
                        if (NavMesh.CalculatePath(_actor.position, target, NavMesh.AllAreas, navPath))
                        {
                            var path = Path.Create(navPath.corners, 0f);

                            var gizmoColor = Color.red;
                            if (path.Length <= dir.magnitude + _maxPathDifference &&
                                path.Nodes.Count > 2)
                            {

                                // Hack:
                                // wenn wir auf alternativen Weg ausweichen wollen, können wir kein PivotTurn gebrauchen
                                values.UsePivot = false;

                                // next pos into new direction
                                gizmoColor = Color.green;

                                var localNextPos = _actor.InverseTransformPoint(path.Nodes[1].TargetPosition);
                                // Maps the angle between the first corner and the current
                                // direction: 45 degrees gives 0 (face the corner), 90 gives 1
                                // (keep the direction), and smaller angles go negative, which Lerp
                                // clamps to 0.
                                var lerpFactor = (Vector3.Angle(localNextPos, values.LocalDirection)) / 45f - 1;

                                // Near a corner the factor is capped so the actor turns toward it;
                                // at 0.15 away with the 0.3 limit the cap is (1 - 0.5) / 2 = 0.25.
                                if (localNextPos.magnitude <= _cornerAvoidDistance)
                                {
                                    lerpFactor = Mathf.Min(lerpFactor, ((1 - (localNextPos.magnitude / _cornerAvoidDistance)) / 2));
                                }

                                // lerp the local direction from look dir to next path pos
                                values.LocalDirection = Vector3.Lerp(
                                    localNextPos,
                                    values.LocalDirection,
                                    lerpFactor);

                                // The target keeps its length but now points at the corner.
                                localTarget = localNextPos.normalized * localTarget.magnitude;
                                values.LocalTarget = localTarget;
                            }

                            for (int i = 0; i <= path.Nodes.Count - 1; i++)
                            {
                                GizmoUtil.AddGizmo(new PointGizmo(path.Nodes[i].TargetPosition, Color.grey, i.ToString(), 0.1f));

                                if (i != path.Nodes.Count - 1)
                                    GizmoUtil.AddGizmo(new LineGizmo(
                                        path.Nodes[i].TargetPosition,
                                        path.Nodes[i + 1].TargetPosition, gizmoColor));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress of the navmesh constraint from 0 to 1; it persists across frames and drops to 0
        /// whenever a move does not request constraint.
        /// </summary>
        public float ConstrainToNavMeshFactor { get; set; }

        /// <summary>
        /// While the factor is between 0 and 1, the actor moves toward the nearest navmesh point at
        /// the recorded distance per second and is held within (1 - factor) of that distance. At 1
        /// it is placed on the point.
        /// </summary>
        protected void ConstrainToNavMesh(MovementValues move, float deltaTime)
        {
            NavMeshHit hit;
            var onNavmesh = NavMesh.SamplePosition(_actor.transform.position, out hit, MAX_CONSTRAIN_DISTANCE, NavMesh.AllAreas);

            if (move.ConstrainToNavMesh)
            {
                // Each cycle begins by recording how far off the navmesh the actor is; without a
                // navmesh hit, CONSTRAIN_TO_NAVMESH_TIME is recorded as the distance.
                if (ConstrainToNavMeshFactor == 0)
                {
                    if (onNavmesh)
                        _constrainToNavMeshDistance = hit.distance;
                    else
                        _constrainToNavMeshDistance = CONSTRAIN_TO_NAVMESH_TIME;
                }

                // first we need to reduce the distance to the navmesh
                if (ConstrainToNavMeshFactor < 1)
                {
                    // The factor only advances while the actor is no farther off than recorded; if
                    // it drifted farther, the recorded distance grows instead.
                    if (_constrainToNavMeshDistance < hit.distance)
                    {
                        _constrainToNavMeshDistance = hit.distance;
                    }
                    else
                    {
                        // after the characer is near the navemsh, we can increase the factor
                        ConstrainToNavMeshFactor += (deltaTime / CONSTRAIN_TO_NAVMESH_TIME);
                    }
                }
            }
            else if (!move.ConstrainToNavMesh)
            {
                ConstrainToNavMeshFactor = 0;
            }

            ConstrainToNavMeshFactor = Mathf.Clamp01(ConstrainToNavMeshFactor);

            if (onNavmesh) // no near navmesh -> no constrain
            {
                if (ConstrainToNavMeshFactor < 1 && ConstrainToNavMeshFactor > 0)
                {
                    _actor.transform.position = Vector3.MoveTowards(_actor.transform.position, hit.position, deltaTime * (_constrainToNavMeshDistance / CONSTRAIN_TO_NAVMESH_TIME));

                    // Example: a recorded 0.4 and factor 0.5 keep the actor at most 0.2 from the
                    // navmesh point.
                    var d = (1 - ConstrainToNavMeshFactor) * _constrainToNavMeshDistance;
                    if (Vector3.Distance(_actor.transform.position, hit.position) > d)
                        _actor.transform.position = hit.position + d * (_actor.transform.position - hit.position).normalized;

                    if (_actor.transform.position == hit.position)
                        ConstrainToNavMeshFactor = 1;
                }
                else if (ConstrainToNavMeshFactor >= 1)
                {
                    _actor.transform.position = hit.position;
                }
            }
        }

        /// <summary>
        /// Finds the nearest blocker toward target. Navmesh edges are checked first, then each
        /// controller in CharacterMovementController._currentMovementControllers marked as an
        /// obstacle, except the actor's own, treated as a sphere of ObstacleRadius. A sphere hit
        /// replaces the result only when it is closer. Normals are flattened to the horizontal
        /// plane.
        /// </summary>
        protected ObstacleHit ObstacleRaycast(Vector3 source, Vector3 target)
        {
            ObstacleHit result = new ObstacleHit(false, normal: Vector3.zero);
            result.Distance = Vector3.Distance(target, source);

            // navmesh obstacles
            NavMeshHit navHit;
            if (NavMesh.Raycast(source, target, out navHit, NavMesh.AllAreas))
            {
                if (navHit.mask == 0)
                {
                    result.Hit = true;
                    result.Position = navHit.position;
                    result.Normal = navHit.normal;
                    result.Normal.y = 0;
                    result.Distance = navHit.distance;
                }
            }

            // agent obstacles
            foreach (var c in CharacterMovementController._currentMovementControllers)
            {
                if (c == _actor.GetComponent<CharacterMovementController>() || 
                    c.ObstacleRadius == 0) 
                    continue;

                if (c.IsObstacle && c.ObstacleRadius > 0)
                {
                    // The sphere test casts from the actor's position rather than from source, and
                    // its distance is measured from there.
                    var hit = IntersectRayAndSphere(
                        new Ray(_actor.transform.position, target - _actor.transform.position),
                        c.transform.position, c.ObstacleRadius);
                    if (hit.HasValue)
                    {
                        var dist = Vector3.Distance(hit.Value, _actor.transform.position);
                        if (dist < result.Distance)
                        {
                            result.Hit = true;
                            result.Position = hit.Value;
                            result.Normal = hit.Value - c.transform.position;
                            result.Normal = result.Normal.normalized;
                            result.Normal.y = 0;
                            result.Distance = dist;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the near intersection: b projects the center onto the ray (Ray keeps a
        /// normalized direction), d is the center's distance from the ray and h is half the chord.
        /// Example: origin 0, direction +z, center at z = 5, radius 1 gives b = 5, d = 0, h = 1 and
        /// a hit at z = 4. A center behind the origin or a miss gives null.
        /// </summary>
        private static Vector3? IntersectRayAndSphere(Ray ray, Vector3 sphereCenter, float sphereRadius)
        {
            Vector3 v = sphereCenter - ray.origin;
            float b = Vector3.Dot(v, ray.direction);

            if (b < 0)
                return null;

            float d = Mathf.Sqrt(v.magnitude * v.magnitude - b * b);

            if (d > sphereRadius)
                return null;

            float h = Mathf.Sqrt(sphereRadius * sphereRadius - d * d);

            return ray.origin + ray.direction * (b - h);
        }

        /// <summary>
        /// Rewrites the move's target and facing when the way is blocked: the target is pulled back
        /// to the wall plane, clipped again by a second raycast, and with WalkAlongWalls the facing
        /// and MaxForward depend on how squarely the actor faces the wall. MaxForward is clamped to
        /// 0..MaxSpeedLimitation whether or not anything is hit.
        /// </summary>
        protected void TryToStayOnNavMesh(MovementValues values)
        {
            var localTarget = values.LocalTarget;
            var localDirection = values.LocalDirection;

            var target = _actor.transform.position + Quaternion.LookRotation(_actor.transform.forward) * localTarget;
            var dir = Quaternion.LookRotation(_actor.transform.forward) * localDirection;

            GizmoUtil.AddGizmo(new PointGizmo(target, Color.white, "target", 0.1f));
            GizmoUtil.AddGizmo(new PointGizmo(_actor.transform.position + dir, Color.black, "targetDir", 0.15f));

            NavMeshHit curPosition;
            // Sampling just behind the actor gives a ray start on the navmesh.
            NavMesh.SamplePosition(_actor.transform.position - 0.001f * _actor.forward, out curPosition, MAX_CONSTRAIN_DISTANCE, NavMesh.AllAreas);

            var obstacleInfo = ObstacleRaycast(curPosition.position - 0.0001f * _actor.forward, target);
            if (obstacleInfo.Hit)
            {
                // A blocked target disables pivot turns and allows side steps so the actor can
                // slide instead.
                values.UsePivot = false;
                values.UseSideStep = true;

                var obstaclePos = obstacleInfo.Position;
                // wall equation: nx*x + ny*y + nz*z = dist
                var wallNormal = obstacleInfo.Normal;
                wallNormal.y = 0;
                // dist is the target's distance from the wall plane through the hit point; moving
                // the target by it along the normal puts a target that lies behind the wall onto
                // that plane.
                var dist = Mathf.Abs(Vector3.Dot(obstaclePos - target, wallNormal));

                if (dir.magnitude < 0.001f)
                    dir = _actor.forward;

                // nx*dirX + ny*dirY = percentage of full length
                var alongWallDirectionFactor = Mathf.Abs(Vector3.Dot(dir.normalized, wallNormal));


                var newTarget = target + dist * wallNormal;

                var obstacleInfo2 = ObstacleRaycast(curPosition.position, newTarget);
                if (obstacleInfo2.Hit)
                {
                    // unterscheidung nach wallslide und wall stop
                    newTarget = obstacleInfo2.Position;
                }

                GizmoUtil.AddGizmo(new PointGizmo(newTarget, Color.black, string.Empty, 0.15f));

                localTarget = _actor.transform.InverseTransformPoint(newTarget);
                // beim wallSlide immer in richtung obstacle schauen (der dir vektor muss normal NICHT im bereich des target vektors zeigen)
                if (values.WalkAlongWalls)
                {
                    // The factor is the cosine between heading and wall normal. Above
                    // sin(SlideAngle), the facing leans toward the original direction and
                    // MaxForward toward the distance to the obstacle. A head-on heading (factor 1)
                    // keeps the original direction, with forward limited to that distance.
                    if (alongWallDirectionFactor > Mathf.Sin(Mathf.Deg2Rad * SlideAngle))
                    {
                        localDirection = Vector3.Lerp(localTarget.normalized, localDirection, alongWallDirectionFactor);

                        values.MaxForward = Mathf.Lerp(1 - Vector3.Dot(_actor.forward, wallNormal), (obstaclePos - _actor.position).magnitude, alongWallDirectionFactor);
                    }
                    else
                    {
                        localDirection = localTarget.normalized;
                        values.MaxForward = 1f;
                    }
                }
            }

            values.MaxForward = Mathf.Clamp(values.MaxForward, 0, MaxSpeedLimitation);


            target = _actor.transform.position + Quaternion.LookRotation(_actor.transform.forward) * localTarget;
            GizmoUtil.AddGizmo(new PointGizmo(target, Color.red, "constrained", 0.1f));

            dir = _actor.transform.position + Quaternion.LookRotation(_actor.transform.forward) * localDirection;
            GizmoUtil.AddGizmo(new PointGizmo(dir, Color.blue, "dir", 0.1f));

            values.LocalTarget = localTarget;
            values.LocalDirection = localDirection;
        }

        private bool IsSneaking()
        {
            var controller = _actor.GetComponent<CharacterMovementController>();
            if (controller != null)
                return controller.CurrentMoveType == GalsaNia.GameCoreLib.Sequence.Enums.MoveType.Sneak;
            return false;
        }
        private bool IsCrawling()
        {
            var controller = _actor.GetComponent<CharacterMovementController>();
            if (controller != null)
                return controller.CurrentMoveType == GalsaNia.GameCoreLib.Sequence.Enums.MoveType.Crawl;
            return false;
        }
        /// <summary>
        /// Order matters: the navmesh constraint and wall handling rewrite move before the walk,
        /// direction and side-step values are taken from it.
        /// </summary>
        protected virtual void UpdateState(CharacterVisualState state, MovementValues move, float deltaTime)
        {
            ConstrainToNavMesh(move, deltaTime);

            if (move.ConstrainToNavMesh)
            {
                TryToStayOnNavMesh(move);
            }

            var targetDist = move.LocalTarget.magnitude;
            var targetDir = move.LocalDirection;
            if (FixedTargetRotation != null)
            {
                var factor = 0f;
                // Example: with StartRotationDistance 0.4 and a target 0.1 away the factor is
                // 0.75, so the facing is mostly the fixed rotation's forward.
                if (StartRotationDistance > 0 && targetDist < StartRotationDistance)
                {
                    factor = 1 - targetDist / StartRotationDistance;
                }
                // first calculate the distance to the fixed rotation:
                // the require local direction to rotate with user input:
                targetDir = Vector3.Lerp(
                    targetDir,
                    _actor.InverseTransformDirection(FixedTargetRotation.Value * Vector3.forward),
                    factor);
            }

            // ist das direction required
            var targetAngle = (180f / Mathf.PI) * Mathf.Atan2(targetDir.x, targetDir.z);

            // targetAngle is in degrees, 0 straight ahead and positive to the right. Walk starts
            // from the target's forward offset, passes through the braking estimate, is clamped to
            // -1..MaxForward and is then rate-limited.
            var targetWalk = move.LocalTarget.z;
            targetWalk = Mathf.Clamp(EstimateWalkBrakeSpeed(targetWalk), -1, move.MaxForward);
            targetWalk = SmoothWalk(targetWalk, state.Walk);

            if (_usePivot && move.UsePivot && !IsSneaking() && !IsCrawling())
            {
                if (targetDist > 0.25f)
                {
                    // A pivot needs the target more than 0.25 away and behind: above 135 or below
                    // -162 degrees gives PivotR, -162 to -135 gives PivotL, so 170 turns right and
                    // -150 left. Walk is then forced to 1 beyond 0.5, otherwise kept at its
                    // current magnitude.
                    var set = false;

                    // ugly code for pivot turn
                    if (targetAngle > 135 || targetAngle < -162)
                    {
                        state.Status = CharacterVisualStatusEffect.PivotR;
                        set = true;
                    }
                    else if (targetAngle > -162 && targetAngle < -135)
                    {
                        state.Status = CharacterVisualStatusEffect.PivotL;
                        set = true;
                    }

                    if (set)
                    {
                        if (targetDist > 0.5f)
                        {
                            targetWalk = 1;
                        }
                        else
                        {
                            targetWalk = Mathf.Abs(state.Walk);
                        }
                    }
                }
            }

            // The angle divided by 90 and clamped, so 45 degrees gives 0.5 before smoothing.
            var targetDirNormalized = Mathf.Clamp(targetAngle / 90, -1, 1);
            state.Direction = SmoothDirection(targetDirNormalized, state.Direction);
            state.Walk = targetWalk;

            // side step
            float targetSideStep = 0;

            if (_useSideStep && move.UseSideStep)
            {
                // side step disabled in big angle change
                if (Mathf.Abs(targetAngle) < _sideStepMaxDirectionChange)
                {
                    // The lateral offset clamped to -1..1 is reshaped by smoothstep (0.5 stays
                    // 0.5, 0.25 becomes about 0.16); the braking estimate supplies only the sign.
                    targetSideStep = Mathf.Clamp(move.LocalTarget.x, -1, 1);
                    var targetSide = Mathf.Abs(targetSideStep);

                    targetSideStep = EstimateSideStepBrakeSpeed(targetSideStep);
                    targetSideStep = Mathf.Sign(targetSideStep) * targetSide * targetSide * (3 - 2 * targetSide);

                    targetSideStep = Mathf.Clamp(targetSideStep, -1, 1);
                }
                else
                {
                    targetSideStep = 0;
                }
            }

            state.SideStep = SmoothSideStep(targetSideStep, state.SideStep);
        }

        /// <summary>
        /// Speed from which braking at _brakeFactor stops within the distance, divided by
        /// CharForwardSpeed; negatives mirror positives. With defaults 0.5 gives sqrt(3) / 2.5,
        /// about 0.69. Distances under about 0.0104 fall below 0.1 and yield 0.
        /// </summary>
        protected float EstimateWalkBrakeSpeed(float distance)
        {
            if (distance < 0)
            {
                return -EstimateWalkBrakeSpeed(Mathf.Abs(distance));
            }

            // v = wurzel( 2 * A * a )
            // Ausgangsgeschwindigkeit in Bewegungsanimation
            // Verzögerung
            // Beschleunigung

            float newSpeed = Mathf.Sqrt(_magicNumber * 2f * distance * _brakeFactor) / CharForwardSpeed;

            if (newSpeed < 0.1f)
                newSpeed = 0;

            return newSpeed;
        }

        /// <summary>
        /// Same estimate divided by CharSideSpeed (1 by default), so 0.5 gives about 1.73 before
        /// the caller clamps it.
        /// </summary>
        protected float EstimateSideStepBrakeSpeed(float distance)
        {
            if (distance < 0)
            {
                return -EstimateSideStepBrakeSpeed(Mathf.Abs(distance));
            }

            // v = wurzel( 2 * A * a )
            // Ausgangsgeschwindigkeit in Bewegungsanimation
            // Verzögerung
            // Beschleunigung

            float newSpeed = Mathf.Sqrt(_magicNumber * 2f * distance * _brakeFactor) / CharSideSpeed;

            if (newSpeed < 0.1f)
                newSpeed = 0;

            return newSpeed;
        }

        /// <summary>
        /// Growing in magnitude moves at _accelerateFactor times (1.5 - lastWalk²) per second: 1.5
        /// from standstill, 0.5 at full walk. Otherwise the value moves at _brakeFactor per second,
        /// 3 by default.
        /// </summary>
        protected float SmoothWalk(float targetWalk, float lastWalk)
        {
            if (Mathf.Abs(targetWalk) > Mathf.Abs(lastWalk))
            {
                return Mathf.MoveTowards(
                    lastWalk,
                    targetWalk,
                    _accelerateFactor * Time.deltaTime * (1.5f - lastWalk * lastWalk));
            }

            return Mathf.MoveTowards(
                lastWalk,
                targetWalk,
                _brakeFactor * Time.deltaTime);
        }

        /// <summary>
        /// SmoothDamp over _directionSmoothTime, keeping its velocity in _smoothDirection between
        /// frames.
        /// </summary>
        protected float SmoothDirection(float targetDirection, float lastDirection)
        {
            return Mathf.SmoothDamp(lastDirection, targetDirection, ref _smoothDirection, _directionSmoothTime);
        }

        /// <summary>
        /// Like SmoothWalk but with constant rates scaled by _sideStepFactor: 2 per second when
        /// growing and 6 when shrinking, by default.
        /// </summary>
        protected float SmoothSideStep(float targetSideStep, float lastSideStep)
        {
            if (Mathf.Abs(targetSideStep) > Mathf.Abs(lastSideStep))
            {
                return Mathf.MoveTowards(
                    lastSideStep,
                    targetSideStep,
                    _sideStepFactor * _accelerateFactor * Time.deltaTime);
            }

            return Mathf.MoveTowards(
                lastSideStep,
                targetSideStep,
                _sideStepFactor * _brakeFactor * Time.deltaTime);


        }
    }
}
