using UnityEngine;
using UnityEngine.UI;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.Audio;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class QTESinglePressWidget : AbstractQTEWidget
    {
        /// <summary>
        /// The type of this widget.
        /// </summary>
        public override QTEType Type
        {
            get
            {
                if (IsLongPress)
                {
                    return QTEType.LongButton;
                }
                else
                {
                    return QTEType.Button;
                }
            }
        }

        /// <summary>
        /// The settings for the single press QTE.
        /// </summary>
        public QTESinglePressDifficultySetting _difficultySettings;

        /// <summary>
        /// The image for the button (or key) to be pressed.
        /// </summary>
        public Image ActionImage;

        /// <summary>
        /// The image round the action that fills while a long press is held.
        /// </summary>
        public Image TimePressedImage;

        /// <summary>
        /// Wether this is a long press button or short press. A long press button needs to be held for the action to count.
        /// </summary>
        public bool IsLongPress;
   
        private bool _finished;

        /// <summary>
        /// Start the given stage.
        /// </summary>
        public override void StartStage(IQTEStageComponent stage)
        {
            base.StartStage(stage);

            _difficultySettings = ServiceLocator.GetService<IQTEDifficultySettingsProvider>().GetQTESinglePressDifficultySetting(stage.Difficulty);

            ActionImage.sprite = GetSprite(QTEInputToAction(stage.Input), "NoBackground");
            _ingameInput.QTEInteraction.RegisterAction(QTEInputToAction(stage.Input), OnAction, null, IsLongPress);
            TimePressedImage.enabled = IsLongPress;
            if (!IsLongPress)
            {
                StartProgress();
            }
        }

        /// <summary>
        /// Update the images according to the current input type.
        /// </summary>
        /// <param name="inputType"></param>
        protected override void UpdateInputType(InputType inputType) {
            base.UpdateInputType(inputType);

            if (Stage != null) {
                ActionImage.sprite = GetSprite(QTEInputToAction(Stage.Input), "NoBackground");
            }
        }

        /// <summary>
        /// Reset all member variables to the initial value. Used internally when a new QTE stage is shown or
        /// when a stage was finished.
        /// </summary>
        protected override void ClearMemberVariables()
        {
            base.ClearMemberVariables();
            _finished = false;
            GetComponentInChildren<Animator>(true).SetBool("Pressed", false);
        }

        /// <summary>
        /// Clear the currently set stage.
        /// </summary>
        public override void ClearStage()
        {
            TimePressedImage.enabled = false;
            IsLongPress = false;
            ActionImage.sprite = null;
            _difficultySettings = null;
            base.ClearStage();
        }

        /// <summary>
        /// Handle button presses. If the correct button is pressed the QTE stage is done succesfully, if anoether
        /// button is pressed the result is determined by the current stage.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="state"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            if (Stage == null)
            {
                return handled;
            }

            if (_finished)
            {
                return handled;
            }

            handled |= base.OnAction(action, state, handled);

            if (!IsLongPress)
            {
                if (state == InputState.Activated && action == QTEInputToAction(Stage.Input))
                {
                    GetComponentInChildren<Animator>().SetBool("Pressed", true);

                    // short press
                    ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickDefault);
                    _progress = 1.0f;
                    FinishStage(QTEResult.Success);
                    return true;
                }
            }
            else
            {
                // long press
                if (!_progressStarted && state == InputState.Activated && action == QTEInputToAction(Stage.Input))
                {
                    GetComponentInChildren<Animator>().SetBool("Pressed", true);
                    StartProgress();
                }
                // starting progress doesn't count as handling the action, because
                // if the player exceeds the gracetime in which they can hold down the button
                // we need to pass the action down to the next widget which asked for the action
                if (_progressStarted && Stage.CanFail && state == InputState.Deactivated && action == QTEInputToAction(Stage.Input))
                {
                    _progress = 0.0f;
                    FinishStage(QTEResult.Fail);
                    return true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Update the time pressed image and handle failure and succces.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (Stage == null)
            {
                return;
            }
            if (_finished)
            {
                return;
            }

            if (IsLongPress)
            {
                if (Stage.DecreaseProgress)
                {
                    _progress = _ingameInput.QTEInteraction.GetTimePressed(QTEInputToAction(Stage.Input)) / Stage.PreferredDuration;
                }
                else
                {
                    if (_ingameInput.QTEInteraction.IsActionActive(QTEInputToAction(Stage.Input)))
                    {
                        _progress += Time.deltaTime / Stage.PreferredDuration;
                    }
                }

                _progress = Mathf.Clamp01(_progress);
                TimePressedImage.fillAmount = _progress;

                if (_progress >= 1.0f)
                {
                    FinishStage(QTEResult.Success);
                    return;
                }
            }

            // short press
            if (Stage.CanFail && !IsLongPress && _timeRunning > Stage.PreferredDuration)
            {
                FinishStage(QTEResult.Fail);
            }
        }

        protected override void FinishStage(QTEResult result) {
            _finished = true;
            _ingameInput.QTEInteraction.UnregisterAction(QTEInputToAction(Stage.Input), OnAction, null, IsLongPress);
            base.FinishStage(result);
        }
    }
}
