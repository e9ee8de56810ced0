/*
 * Points a LookAtIK solver at a chosen transform by moving a proxy FocusTarget that the solver is
 * bound to in Awake. Focus and Unfocus set the destination, the blend start and the desired
 * weight, 1 or 0. Update moves the proxy and the solver weight toward these values.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    [RequireComponent(typeof(LookAtIK))]
    public class CharacterFocusController : MonoBehaviour
    {
        public Transform FocusTarget;

        public Transform CurrentTarget { get { return _target; } }

        private LookAtIK _ik;

        private Transform _target;
        /// <summary>
        /// Null means there is nothing to blend from, so the proxy snaps straight to the new
        /// target.
        /// </summary>
        private Vector3? _previousTarget;

        private float _targetWeight;
        private float _time;

        public void Awake()
        {
            if (FocusTarget == null)
            {
                FocusTarget = new GameObject("FocusTarget").transform;
                FocusTarget.parent = transform;
            }

            _ik = GetComponent<LookAtIK>();
            _ik.solver.target = FocusTarget;
        }

        public void Focus(Transform target)
        {
            // A blend starts from the proxy's current spot only when a target was already set.
            // Focusing from no target snaps.
            if (_target != null)
            {
                _previousTarget = FocusTarget.position;
            }
            else
            {
                _previousTarget = null;
            }

            _target = target;

            _time = 0;
            if (target != null)
            {
                _targetWeight = 1;
            }
            else
            {
                _targetWeight = 0;
            }
        }

        public void Unfocus()
        {
            Focus(null);
        }

        public void Update()
        {
            _time += Time.deltaTime;
            
            if (_target != null && _previousTarget != null)
            {
                // _time is the lerp factor and is clamped to 1, so the blend takes one second;
                // after 0.25 seconds the proxy is a quarter of the way.
                FocusTarget.position = Vector3.Lerp(_previousTarget.Value, _target.position, _time);
            }
            else if (_target != null)
            {
                FocusTarget.position = _target.position;
            }
            else if (_previousTarget != null)
            {
                // After Unfocus the proxy holds its last position while the weight fades to 0.
                FocusTarget.position = _previousTarget.Value;
            }

            if (_ik.solver.IKPositionWeight != _targetWeight)
            {
                // The factor grows each frame, so the weight reaches the target once _time reaches
                // 1.
                _ik.solver.IKPositionWeight = Mathf.Lerp(_ik.solver.IKPositionWeight, _targetWeight, _time);
            }
        }
    }
}
