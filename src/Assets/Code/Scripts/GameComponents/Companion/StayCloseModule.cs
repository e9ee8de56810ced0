/*
 * Keeps a companion inside a distance band between min and max around a target transform by
 * walking to a navmesh point on the line from the target to the companion. Rating is 1 outside the
 * band, which forces activation, and inside the band it grows with the distance to the band's
 * midpoint. When active it walks to a point a quarter or three quarters into the band, re-paths
 * when that goal drifts, turns to face the target after arriving if needed, and then deactivates
 * itself.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;
using UnityEngine.AI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion
{

    public class StayCloseModule : AbstractCompanionModule
    {

        public StayCloseModule(CompanionBehaviourSet set, SceneObjectIdentifier subject, Transform target, float minDistance, float maxDistance) : 
            base(set, subject)
        {
            _source = subject.transform;
            _target = target;
            _minDistance = minDistance;
            _maxDistance = maxDistance;

            _movementCtrl = subject.GetComponent<CharacterMovementController>();
        }

        public override float Rating
        {
            get
            {
                float dist = GetCurrentDistance();
                if (dist < _minDistance)
                {
                    return 1.0f;
                }
                else if (dist > _maxDistance)
                {
                    return 1.0f;
                }

                // With the 1..4 band that CompanionControl uses, the overlap is 3 and the scale is
                // 3.9. A companion 3.5 away, with no navmesh shift, is 1 from the midpoint at 2.5
                // and rates about 0.26. Inside the band that distance is at most 1.5, which gives
                // about 0.38.
                float dist2Opt = GetDistanceToOptimalTarget(0.5f);
                float overlap = _maxDistance - _minDistance;

                return Mathf.InverseLerp(0.0f, overlap * 1.3f, dist2Opt);
            }
        }

        public override IEnumerable<string> DebugInfo 
        { 
            get 
            {
                yield return "Dist(P): " + GetCurrentDistance().ToString("0.00");
                yield return "Dist(Oc): " + GetDistanceToOptimalTarget(0.25f).ToString("0.00");
                yield return "Dist(Of): " + GetDistanceToOptimalTarget(0.75f).ToString("0.00");
                if (_currentWalkTarget.HasValue)
                {
                    yield return "Dist(T): " + (_source.position - _currentWalkTarget.Value).magnitude.ToString("0.00");
                    yield return "Away: " + _walkAway;
                }
            } 
        }

        private float GetCurrentDistance()
        {
            return (_target.position - _source.position).magnitude;
        }

        private float GetDistanceToOptimalTarget(float range = 0.5f)
        {
            return (_source.position - GetOptimalPosition(range)).magnitude;
        }

        private Vector3 GetOptimalPosition(float range = 0.5f)
        {
            // The point lies at min + (max − min) * range from the target along the
            // target-to-companion direction; for 1..4 that is 1.75 at range 0.25 and 3.25 at 0.75.
            // If both positions coincide, normalized yields zero and the point is the target's own
            // position.
            Vector3 optimalDistance = (_target.position) + ((_source.position - _target.position).normalized * (_minDistance + (_maxDistance - _minDistance) * range));
            NavMeshHit hit;
            // Snaps to the nearest navmesh point within 1000 units in any area, and falls back to
            // the raw point when none is found.
            if(NavMesh.SamplePosition(optimalDistance, out hit, 1000.0f, NavMesh.AllAreas))
            {
                return hit.position;
            }
            return optimalDistance;
        }

        private Vector3 GetCurrentPosition()
        {
            return _source.transform.position;
        }

        private void MoveToOptimalPosition()
        {
            var currentDistance = GetCurrentDistance();
            var optimalPosition = GetOptimalPosition(_walkAway ? 0.75f : 0.25f);
            _movementCtrl.MoveTo(optimalPosition, 0.0f, OnMovementComplete);
            // The goal is stored so Update can tell when the recomputed goal has moved away from
            // it.
            _currentWalkTarget = optimalPosition;
        }

        public override void Activate()
        {
            base.Activate();
            var currentDistance = GetCurrentDistance();
            // Too close means walking out to the far point at 0.75; being too far or already
            // inside the band both lead to the near point at 0.25.
            if (currentDistance < _minDistance)
            {
                _walkAway = true;
            }
            else
            {
                _walkAway = false;
            }
            MoveToOptimalPosition();
        }

        private void OnMovementComplete(MovementResult result)
        {
            // Any result other than Succeeded leaves the module active with its walk target still
            // set.
            if (result == MovementResult.Succeeded)
            {
                _currentWalkTarget = null;
                if (_movementCtrl.IsTurnRequired(_target.position))
                {
                    _movementCtrl.TurnTo(_target.position, OnTurnComplete);
                }
                else
                {
                    this.Deactivate();
                }
            }
        }

        private void OnTurnComplete(MovementResult result)
        {
            // The turn result is ignored; the module ends either way.
            this.Deactivate();
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // After a successful walk the target is cleared, so no re-path happens while the final
            // turn runs.
            if (IsActive && _currentWalkTarget != null && _currentWalkTarget.HasValue)
            {
                // If the target moves so that the goal shifts more than 0.5 units from the one
                // issued, a fresh move is issued toward the new goal.
                float maxWalkOffset = (GetOptimalPosition(_walkAway ? 0.75f : 0.25f) - _currentWalkTarget.Value).magnitude;
                if (maxWalkOffset > 0.5f)
                {
                    MoveToOptimalPosition();
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        private Transform _source;
        private Transform _target;
        private float _minDistance;
        private float _maxDistance;
        private Vector3? _currentWalkTarget;
        private bool _walkAway;

        private CharacterMovementController _movementCtrl;

    }

}
