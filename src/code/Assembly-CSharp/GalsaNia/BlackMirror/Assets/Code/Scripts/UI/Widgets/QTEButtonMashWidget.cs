using UnityEngine;
using UnityEngine.UI;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets {

    /// <summary>
    /// This class handles the display of a QTE where the user has to press a button at max speed.
    /// </summary>
    public class QTEButtonMashWidget : AbstractQTEWidget {
        /// <summary>
        /// The type of this widget.
        /// </summary>
        public override QTEType Type {
            get {
                return QTEType.ButtonMash;
            }
        }

        /// <summary>
        /// The settings for difficulty of the button mash QTE.
        /// </summary>
        public QTEButtonMashDifficultySetting _difficultySettings;

        /// <summary>
        /// The image for the button to be pressed.
        /// </summary>
        public Image ButtonImage;

        /// <summary>
        /// The circle that shows the progress.
        /// </summary>
        public Image CircleImage;

        /// <summary>
        /// The amount of time since the last press.
        /// </summary>
        private float _timeSinceLastPress;

        /// <summary>
        /// The amount of time the player is allowed to not press buttons.
        /// </summary>
        private float _failTime;

        /// <summary>
        /// The duration it takes for the animation to fade between presses.
        /// </summary>
        public float _smoothTime = 0.1f;

        /// <summary>
        /// The smoothed value for the button animaion.
        /// </summary>
        private float _smoothPressValue;

        /// <summary>
        /// The velocity of the smoothed button animation.
        /// </summary>
        private float _smoothPressVelocity;

        /// <summary>
        /// The progress without smoothing.
        /// </summary>
        private float _unsmoothedProgress;

        /// <summary>
        /// The velocity of the smoothed progress.
        /// </summary>
        private float _smoothProgressVelocity;

        /// <summary>
        /// Set all member variables to their initial value.
        /// </summary>
        protected override void ClearMemberVariables() {
            base.ClearMemberVariables();

            _timeSinceLastPress = 0.0f;
            _failTime = 0.0f;

            _unsmoothedProgress = 0.0f;            
            _smoothProgressVelocity = 0.0f;
        }

        /// <summary>
        /// Start the given stage.
        /// </summary>
        public override void StartStage( IQTEStageComponent stage ) {
            base.StartStage( stage );

            _difficultySettings = ServiceLocator.GetService<IQTEDifficultySettingsProvider>().GetQTEButtonMashDifficultySetting(stage.Difficulty);

            ButtonImage.sprite = GetSprite(QTEInputToAction(stage.Input), "NoBackground");
            _ingameInput.QTEInteraction.RegisterAction( QTEInputToAction( stage.Input ), OnAction );

            GetComponent<Animator>().speed = 0.0f;
        }

        /// <summary>
        /// Update the images according to the current input type.
        /// </summary>
        /// <param name="inputType"></param>
        protected override void UpdateInputType(InputType inputType) {
            base.UpdateInputType(inputType);

            if (Stage != null) {
                ButtonImage.sprite = GetSprite(QTEInputToAction(Stage.Input), "NoBackground");
            }
        }

        /// <summary>
        /// Clear the currently set stage.
        /// </summary>
        public override void ClearStage() {
            GetComponent<Animator>().speed = 1.0f;

            _ingameInput.QTEInteraction.UnregisterAction( QTEInputToAction( Stage.Input ), OnAction );

            ButtonImage.sprite = null;
            _difficultySettings = null;
            base.ClearStage();
        }

        /// <summary>
        /// Handles actions and starts progress when interaction happens with expected result.
        /// </summary>
        /// <param name="action">The action to process.</param>
        /// <param name="state">If the action is activated or deactivated.</param>
        /// <param name="handled">Wether the action was already handled by another action.</param>
        /// <returns>If the action was consumed by this widget.</returns>
        protected override bool OnAction(InputAction action, InputState state, bool handled) {
            if (Stage == null) {
                return handled;
            }

            handled |= base.OnAction(action, state, handled);

            if (state == InputState.Activated && action == QTEInputToAction(Stage.Input)) {
                if (!_progressStarted) {
                    StartProgress();
                }

                // only count presses at a certain speed
                if(_timeSinceLastPress < 1.0f / _difficultySettings.PressesPerSecond) {
                    float amount = (1.0f / _difficultySettings.PressesPerSecond) - _timeSinceLastPress;
                    if(Stage.PreferredDuration != 0) {
                        amount /= Stage.PreferredDuration;
                    }

                    _unsmoothedProgress += amount;
                }

                _timeSinceLastPress = 0.0f;
                return true;
            }

            return handled;
        }

        /// <summary>
        /// Update the progress bar.
        /// </summary>
        private void UpdateWidget() {
            CircleImage.fillAmount = _progress;
        }

        /// <summary>
        /// Update the progress of the widget.
        /// </summary>
        protected override void Update() {
            base.Update();
            if (_progress >= 1.0f) {
                FinishStage(QTEResult.Success);
                return;
            }

            float amount = Time.deltaTime;
            if (Stage.PreferredDuration != 0) {
                amount /= Stage.PreferredDuration;
            }

            if (_timeSinceLastPress + Time.deltaTime < 1.0f / _difficultySettings.PressesPerSecond) {
                _unsmoothedProgress += amount;
            } else {
                if (Stage.DecreaseProgress) {
                    _unsmoothedProgress -= amount;
                }

                if (_unsmoothedProgress < 0.0f) {
                    _unsmoothedProgress = 0.0f;
                }

                _failTime += Time.deltaTime;
            }

            _timeSinceLastPress += Time.deltaTime;

            _progress = Mathf.SmoothDamp(_progress, _unsmoothedProgress, ref _smoothProgressVelocity, _smoothTime);

            _progress = Mathf.Clamp01(_progress);
            UpdateWidget();

            if (Stage.CanFail && _difficultySettings != null && _failTime > _difficultySettings.FailTime) {
                FinishStage(QTEResult.Fail);
            }
        }

        /// <summary>
        /// Smooth the button press animation.
        /// </summary>
        protected override void LateUpdate() {
            base.LateUpdate();

            float animationValue = _timeRunning * _buttonPressAnimationSpeed;
            animationValue = Mathf.Repeat(animationValue, 1);

            _smoothPressValue = Mathf.SmoothDampAngle(_smoothPressValue, 360 * animationValue, ref _smoothPressVelocity, _smoothTime);
            _smoothPressValue = Mathf.Repeat(_smoothPressValue, 360);

            GetComponent<Animator>().Play("QTEButtonMash", 0, (_smoothPressValue / 360));
        }

        /// <summary>
        /// The speed to let the animation run so that the button press has a 1 to 1 
        /// relation with the animation.
        /// </summary>
        private static float _buttonPressAnimationSpeed = 4.0f;
    }
}
