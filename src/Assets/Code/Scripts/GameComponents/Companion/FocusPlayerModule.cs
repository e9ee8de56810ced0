/*
 * Makes a companion look at the target's position tagged "Head" for a short random time, turning
 * its body first when the movement controller reports that a turn is needed. Its rating grows with
 * the time since any module of the set activated, the time since this module last activated, and
 * how far the target lies off the companion's forward axis. The module ends itself when its focus
 * time runs out.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion
{

    public class FocusPlayerModule : AbstractCompanionModule
    {

        public FocusPlayerModule(CompanionBehaviourSet set, SceneObjectIdentifier subject, SceneObjectIdentifier target) : 
            base(set, subject)
        {

            _focusTransform = target.GetPositionByCustomTag("Head");
            _movementCtrl = subject.GetComponent<CharacterMovementController>();
            _focusCtrl = subject.GetComponent<CharacterFocusController>();
        }

        public override IEnumerable<string> DebugInfo 
        { 
            get 
            {
                yield return "Rot(e): " + GetRotError().ToString("0.00");
                yield return "T(a): " + _lastActivation.ToString("0.00");
                if (IsActive)
                    yield return "T(d): " + _focusDuration.ToString("0.00");
            } 
        }

        public override float Rating 
        { 
            get 
            {
                float res = 0.0f;
                // Each InverseLerp term is clamped to 0..1, so the weights give at most 1.6. For
                // example, a set idle for 2.5 s gives 0.25, a module idle for 3 s gives 0.15, and
                // a target 160° or more off forward gives 0.6, for a total of 1.0, which triggers
                // activation.
                res += 0.5f * Mathf.InverseLerp(0.0f, 5.0f, _set.LastActivationTime);
                res += 0.5f * Mathf.InverseLerp(0.0f, 10.0f, _lastActivation);
                res += 0.6f * Mathf.InverseLerp(70.0f, 160.0f, GetRotError());
                return res;
            }
        }

        private float GetRotError()
        {
            // Works in the companion's local space, so atan2(x, z) is the horizontal angle from
            // its forward axis. Its absolute value runs from 0 (straight ahead) through 90 (to the
            // side) to 180 (behind), and height is ignored.
            Vector3 direction = _subject.transform.InverseTransformDirection(_focusTransform.position - _subject.transform.position);
            return Mathf.Abs(Mathf.Rad2Deg * Mathf.Atan2(direction.x, direction.z));
        }

        public override void Activate()
        {
            base.Activate();
            // Focus lasts 2 to 3 s, plus 1 to 2 s more for each turn, so that a turn is not cut
            // short.
            _focusDuration = Random.Range(2.0f, 3.0f);
            if(_movementCtrl.IsTurnRequired(_focusTransform.position))
            {
                // The completion callback clears _turning whatever the movement result.
                _movementCtrl.TurnTo(_focusTransform.position, r => _turning = false);
                _turning = true;
                _focusDuration += Random.Range(1.0f, 2.0f);
            }
            _focusCtrl.Focus(_focusTransform);
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if(IsActive)
            {
                _focusDuration -= dt;
                if(_focusDuration <= 0.0f)
                {
                    Deactivate();
                }
                else if (_focusDuration > 1.0f && !_turning && _movementCtrl.IsTurnRequired(_focusTransform.position))
                {
                    // A new turn starts only when more than a second of focus remains and no turn
                    // is already running.
                    _movementCtrl.TurnTo(_focusTransform.position, r => _turning = false);
                    _turning = true;
                    _focusDuration += Random.Range(1.0f, 2.0f);
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Unfocus only if the focus still points at this head, so a target set elsewhere in
            // the meantime is kept.
            if (_focusCtrl.CurrentTarget == _focusTransform)
            {
                _focusCtrl.Unfocus();
            }
        }

        private Transform _focusTransform;
        private CharacterMovementController _movementCtrl;
        private CharacterFocusController _focusCtrl;
        private float _focusDuration;
        private bool _turning;
    }

}
