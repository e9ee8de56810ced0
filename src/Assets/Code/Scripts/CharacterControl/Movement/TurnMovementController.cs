/*
 * Turns the actor in place toward a world point set by Start. Each UpdateState sends the base
 * controller a zero move with a facing direction toward the target, then returns true once the
 * flattened local direction is within 5° of the actor's forward. The target stays set until Abort
 * clears it.
 */
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public class TurnMovementController : BaseMovementController, IMovementController
    {
        Vector3? _target;
        bool _hasPivot;

        float finishAngleInDegrees = 5f;

        public TurnMovementController(Transform actor, bool hasPivot)
            : base(actor, true, true, 2.5f, 1.0f)
        {
            this._hasPivot = hasPivot;
        }
        public bool Requested
        {
            get
            {
                return _target != null;
            }
        }

        public void Start(Vector3 target)
        {
            this._target = target;
        }
        public void Abort()
        {
            this._target = null;
            GizmoUtil.Clear();
        }
        public bool UpdateState(CharacterVisualState state, float deltaTime)
        {
            // CLEAR BEFORE WE DRAW ANYTHING
            GizmoUtil.Clear();

            if (_target == null)
                return true;

            state.Status = CharacterVisualStatusEffect.None;

            var result = CalculateLocalTarget(deltaTime);
            UpdateState(state, result, deltaTime);

            GizmoUtil.AddGizmo(new PointGizmo(_target.Value, Color.green, "turnNode", 0.1f));

            // Re-measured after the move, so completion reflects this frame's turn.
            var dir = _actor.InverseTransformDirection(_target.Value - _actor.transform.position);
            dir.y = 0;

            var angle = Vector3.Angle(dir, Vector3.forward);
            return angle < finishAngleInDegrees;
        }

        protected override MovementValues CalculateLocalTarget(float deltaTime)
        {
            // Requires a target; the move vector is zero, so the actor only rotates.
            var dir = _actor.InverseTransformDirection(_target.Value - _actor.transform.position);
            dir.y = 0;
            bool hasPivot = _hasPivot;
            var result = new MovementValues(true, hasPivot, false, Vector3.zero, dir, true);

            return result;
        }
    }
}
