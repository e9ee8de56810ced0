using UnityEngine;
using UnityEngine.UI;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets {
    /// <summary>
    /// This class handles the display of a simple balancing QTE where the user has to press some button
    /// in a regular interval. Unlike the rhythm LED strip QTE it uses a swinging bar.
    /// </summary>
    public class QTEBalancingWidget : QTECircleWidget {

        /// <summary>
        /// The image that is balanced.
        /// </summary>
        public Image BalanceImage;

        /// <summary>
        /// The maximum angle the balance image can swing.
        /// </summary>
        public float MaxAngle;

        /// <summary>
        /// Wether the image is currently swinging clockwise.
        /// </summary>
        private bool _swingingClockwise;

        /// <summary>
        /// The current angle of the balance image.
        /// </summary>
        private float _angle;

        /// <summary>
        /// The velocity of the balance image.
        /// </summary>
        private float _velocity;

        /// <summary>
        /// The smooth time to use when the bar is inside the inner circle.
        /// </summary>
        public float FastSmoothTime = 0.5f;

        /// <summary>
        /// The smooth time to use when the bar is outside the inner circle.
        /// </summary>
        public float SlowSmoothTime = 1.0f;

        /// <summary>
        /// Update the swinging bar.
        /// </summary>
        protected override void UpdateWidget()
        {
            base.UpdateWidget();

            float to = _swingingClockwise ? -90.0f : 90.0f;

            _angle = Mathf.SmoothDamp(_angle, to, ref _velocity, Mathf.Lerp(FastSmoothTime, SlowSmoothTime, _progress));

            if (_angle < -Mathf.Lerp(MaxAngle, 0.0f, 1.5f * _progress))
            {
                _swingingClockwise = false;
            }
            else if (_angle > Mathf.Lerp(MaxAngle, 0.0f, 1.5f * _progress))
            {
                _swingingClockwise = true;
            }

            BalanceImage.rectTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, _angle);
        }

    }

}
