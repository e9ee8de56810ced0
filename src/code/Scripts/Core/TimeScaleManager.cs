/*
 * Owns the global time scale, and the game runs at scale 0 while any pause cause flag is set.
 * Pause and Resume only change a target value and publish GamePauseChangedMessage. OnUpdate,
 * registered with the update provider, writes the target into Time.timeScale, so a change takes
 * effect on the next update tick. In editor debug mode, held keys can also override the target.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    [InstantiateOnLoad]
    public class TimeScaleManager : ITimeScaleManager
    {
        private PauseCause _currentPauses;

        private float _targetTimeScale = 1f;

        private IMessageBus _bus;
        private ActionSequencePlayer _seqPlayer;

        private GalsaNia.BlackMirror.Assets.Code.Util.DebugUtil.DebugMode _debugMode = GalsaNia.BlackMirror.Assets.Code.Util.DebugUtil.GetCurrentDebugMode();


        public TimeScaleManager(IUpdateProvider updater, IMessageBus bus, ActionSequencePlayer seqPlayer)
        {
            updater.RegisterUpdate(OnUpdate);
            _bus = bus;
            _seqPlayer = seqPlayer;
        }

        private void OnUpdate(float dt)
        {
            if (!Mathf.Approximately(Time.timeScale, _targetTimeScale))
            {
                Time.timeScale = _targetTimeScale;
            }

            if (_debugMode == GalsaNia.BlackMirror.Assets.Code.Util.DebugUtil.DebugMode.Editor)
            {
                // Keys count while held, and when several are held the first one in this chain
                // wins.
                if (UnityEngine.Input.GetKey(KeyCode.Keypad0))
                {
                    _targetTimeScale = 0f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad1))
                {
                    _targetTimeScale = 1f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad2))
                {
                    _targetTimeScale = 0.1f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad3))
                {
                    _targetTimeScale = 0.5f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad4))
                {
                    _targetTimeScale = 2f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad5))
                {
                    _targetTimeScale = 4f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Keypad6))
                {
                    _targetTimeScale = 8f;
                }

                if (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton8))
                {
                    // Toggles between 1 and 4; any other target, such as 0.5, becomes 1.
                    _targetTimeScale = _targetTimeScale == 1f ? 4f : 1f;
                }

                // Above normal speed a blocking sequence is skipped, and this repeats each frame
                // while the condition holds.
                if (_targetTimeScale > 1f && _seqPlayer.IsBlocking)
                {
                    _seqPlayer.Skip();
                }
            }
        }


        public void Pause(PauseCause cause)
        {
            // Causes add up as bit flags. A message is published on each call that leaves a cause
            // set, even when the game is already paused.
            _currentPauses |= cause;
            if (_currentPauses != PauseCause.None)
            {
                _targetTimeScale = 0f;
                _bus.Publish(new GamePauseChangedMessage(this, true));
            }
        }

        public void Resume(PauseCause cause)
        {
            // Only the given bits are cleared: paused by A|B, Resume(A) keeps scale 0 and
            // Resume(B) restores 1.
            _currentPauses &= ~cause;
            if (_currentPauses == PauseCause.None)
            {
                _targetTimeScale = 1f;
                _bus.Publish(new GamePauseChangedMessage(this, false));
            }
        }

        public bool IsPaused(PauseCause ignoreCauses)
        {
            // With A|B active, IsPaused(A) is true and IsPaused(A|B) is false.
            return (_currentPauses & ~ignoreCauses) != PauseCause.None;
        }
    }
}
