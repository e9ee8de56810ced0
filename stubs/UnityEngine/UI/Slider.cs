// Stand-in for the Unity engine: Slider, a value between minValue and maxValue that raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private float _value;
        private SliderEvent _onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    Set(_value, true);
                }
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    Set(_value, true);
                }
            }
        }

        public virtual float value
        {
            get { return _value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
        }

        private float ClampValue(float input)
        {
            return Mathf.Clamp(input, minValue, maxValue);
        }

        /// <summary>
        /// Only stores the clamped value and raises the event; Unity's Slider also moves its fill
        /// and handle rects here, and its clamp rounds when wholeNumbers is set, which this stub
        /// lacks.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            var newValue = ClampValue(input);
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            if (sendCallback)
            {
                _onValueChanged.Invoke(newValue);
            }
        }
    }
}
