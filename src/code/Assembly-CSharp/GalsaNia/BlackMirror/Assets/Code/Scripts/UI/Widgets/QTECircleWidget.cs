using UnityEngine;
using UnityEngine.UI;

using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class QTECircleWidget : AbstractQTEWidget
    {
        /// <summary>
        /// The type of this widget.
        /// </summary>
        public override QTEType Type
        {
            get
            {
                return QTEType.Circle;
            }
        }

        /// <summary>
        /// The difficulty settings for this circle widget.
        /// </summary>
        public QTECircleDifficultySetting _difficultySettings;

        /// <summary>
        /// The target image.
        /// </summary>
        public Image Target;

        /// <summary>
        /// The aim image.
        /// </summary>
        public Image Aim;

        /// <summary>
        /// The image for the circle to get filled while the player has the aim on the target.
        /// </summary>
        public Image TimePressedImage;

        /// <summary>
        /// The amount of time we failed till now. If this goes over the max failtime we have the first in-game fail.
        /// </summary>
		private float _failTime;

        /// <summary>
        /// The smoothed position of the target.
        /// </summary>
        private Vector2 _smoothedTargetPosition;

        /// <summary>
        /// The velocity of the smoothed target.
        /// </summary>
        private Vector2 _smoothedTargetVelocity;

        /// <summary>
        /// The target position.
        /// </summary>
        private Vector2 _targetPosition = new Vector2(0.0f, 0.0f);

        /// <summary>
        /// The angle that determines the movement direction of the target.
        /// </summary>
        private float _smoothedTargetAngle;

        /// <summary>
        /// The velocity of the target angle.
        /// </summary>
        private float _smoothedTargetAngleVelocity;


        /// <summary>
        /// The aim position.
        /// </summary>
        private Vector2 _aimPosition;

        /// <summary>
        /// The smoothed aim position.
        /// </summary>
        private Vector2 _smoothedAimPosition;

        /// <summary>
        /// The smoothed velocity of the aim.
        /// </summary>
        private Vector2 _smoothedAimVelocity;

        /// <summary>
        /// Set all member variables to their initial value.
        /// </summary>
        protected override void ClearMemberVariables()
        {
            base.ClearMemberVariables();

            _failTime = 0.0f;

            _targetPosition = new Vector2(0.0f, 0.0f);
            _smoothedTargetPosition = _targetPosition;
            _smoothedTargetVelocity = Vector2.zero;
            _smoothedTargetAngle = Random.value * 360.0f;
            _smoothedTargetAngleVelocity = 0.0f;

            _aimPosition = _targetPosition;
            _smoothedAimPosition = _aimPosition;
            _smoothedAimVelocity = Vector2.zero;
        }

        /// <summary>
        /// Start the given stage.
        /// </summary>
        public override void StartStage( IQTEStageComponent stage )
        {
            base.StartStage( stage );
            _difficultySettings = ServiceLocator.GetService<IQTEDifficultySettingsProvider>().GetQTECircleDifficultySetting(stage.Difficulty);
            UpdateWidget();
            StartProgress();
        }

        /// <summary>
        /// Clear the currently set stage.
        /// </summary>
        public override void ClearStage()
        {
            _difficultySettings = null;
            base.ClearStage();
        }

        /// <summary>
        /// Update the images on the widget, e.g. their size, position and the progress.
        /// </summary>
        protected virtual void UpdateWidget()
        {
            if (_difficultySettings == null)
            {
                return;
            }

            Target.rectTransform.sizeDelta = new Vector2(2 * _difficultySettings.TargetRadiusInPixels, 2 * _difficultySettings.TargetRadiusInPixels);
            Target.rectTransform.anchoredPosition = _smoothedTargetPosition;
            Aim.rectTransform.anchoredPosition = _smoothedAimPosition;
            

            TimePressedImage.fillAmount = _progress;
        }

        /// <summary>
        /// Clamp a given vector to screen size.
        /// </summary>
        /// <param name="v">The vector to clamp.</param>
        /// <returns>The clamped vector.</returns>
        private Vector2 ClampOnScreen(Vector2 v)
		{
            Vector2 parentSize = ((RectTransform)(this.transform.parent)).rect.size;

            v.x = Mathf.Clamp(v.x, -parentSize.x / 2, parentSize.x / 2);
            v.y = Mathf.Clamp(v.y, -parentSize.y / 2, parentSize.y / 2);
            return v;
        }

        /// <summary>
        /// Check what the progress is and update the timer and fail time etc.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (_progress >= 1.0f)
            {
                FinishStage(QTEResult.Success);
                return;
            }

            _smoothedTargetAngle = Mathf.SmoothDampAngle(_smoothedTargetAngle, Random.value * 360.0f, ref _smoothedTargetAngleVelocity, _difficultySettings.TargetAngleSmoothTime);
            _targetPosition += Time.deltaTime * _difficultySettings.TargetSpeed 
                * new Vector2(Mathf.Cos(_smoothedTargetAngle * Mathf.Deg2Rad), 
                              Mathf.Sin(_smoothedTargetAngle * Mathf.Deg2Rad));
            _targetPosition = ClampOnScreen(_targetPosition);
            _smoothedTargetPosition = Vector2.SmoothDamp(_smoothedTargetPosition, _targetPosition, ref _smoothedTargetVelocity, _difficultySettings.TargetSmoothTime, float.MaxValue, Time.deltaTime);

            bool failed = false;

            Vector2 moveVector = GetMoveVector();
            _aimPosition += Time.deltaTime * _difficultySettings.AimSpeed * moveVector;
            _aimPosition = ClampOnScreen(_aimPosition);
            _smoothedAimPosition = Vector2.SmoothDamp(_smoothedAimPosition, _aimPosition, ref _smoothedAimVelocity, _difficultySettings.AimSmoothTime, float.MaxValue, Time.deltaTime);

            // check if aim is outside target
            if (Vector2.Distance(_smoothedTargetPosition, _smoothedAimPosition) > _difficultySettings.TargetRadiusInPixels)
            {
                failed = true;
            }

            // update progress
            float amount;
            if (Stage.PreferredDuration == 0.0f)
            {
                amount = Time.deltaTime;
            }
            else
            {
                amount = Time.deltaTime / Stage.PreferredDuration;
            }

            if (failed)
            {
                if (Stage.DecreaseProgress)
                {
                    _progress -= amount;
                }
                _failTime += Time.deltaTime;
            }
            else
            {
                _progress += amount;
                _failTime -= Time.deltaTime * _difficultySettings.FailRecoveryFactor;
                if (_failTime < 0.0f)
                {
                    _failTime = 0.0f;
                }
            }

            _progress = Mathf.Clamp01(_progress);

            if (Stage.CanFail && _difficultySettings != null && _failTime > _difficultySettings.FailTime)
            {
                FinishStage(QTEResult.Fail);
            }
            else if (_failTime > _difficultySettings.FailTime)
            {
                _failTime = _difficultySettings.FailTime;
            }

            UpdateWidget();
        }

        /// <summary>
        /// Get the move vector to apply to the aim.
        /// </summary>
        /// <returns>The move vector to use. May be zero.</returns>
        private Vector2 GetMoveVector()
        {
            switch (ServiceLocator.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.Input.IInputManager>().InputType)
            {

                case GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Controller:

                    float x = _ingameInput.QTEInteraction.GetAxis(GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAxis.MoveCircleQTEHorizontal);
                    float y = _ingameInput.QTEInteraction.GetAxis(GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAxis.MoveCircleQTEVertical);

                    return new Vector2(x, y);

                case GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Classic:

                    RectTransform parentTransform = transform.parent as RectTransform;
                    Canvas canvas = GetComponentInParent<Canvas>();

                    Vector2 mousePosition = Vector2.zero;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(parentTransform, UnityEngine.Input.mousePosition, canvas.worldCamera, out mousePosition);

                    Vector2 mouseInputVector = mousePosition - _smoothedAimPosition;
                    if (mouseInputVector.magnitude != 0)
                    {
                        float mouseMagnitude = Mathf.Clamp01(mouseInputVector.magnitude / _difficultySettings.TargetRadiusInPixels);
                        mouseInputVector = mouseMagnitude * mouseInputVector.normalized;
                    }
                    return mouseInputVector;

                default:
                    return Vector2.zero;

            }
        }

    }
}
