// Stand-in for the Unity engine: Scrollbar, a value from 0 to 1 in optional steps that raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float _value;
        private int _numberOfSteps;
        private ScrollEvent _onValueChanged = new ScrollEvent();

        public float value
        {
            get
            {
                var stepped = _value;
                if (_numberOfSteps > 1)
                {
                    stepped = Mathf.Round(stepped * (_numberOfSteps - 1)) / (_numberOfSteps - 1);
                }
                return stepped;
            }
            set { Set(value); }
        }

        public int numberOfSteps
        {
            get { return _numberOfSteps; }
            set
            {
                if (_numberOfSteps != value)
                {
                    _numberOfSteps = value;
                    Set(_value);
                }
            }
        }

        public ScrollEvent onValueChanged
        {
            get { return _onValueChanged; }
        }

        // As Unity does, the stored value is compared with the stepped one.
        private void Set(float input)
        {
            var currentValue = _value;
            _value = Mathf.Clamp01(input);
            if (currentValue == value)
            {
                return;
            }
            _onValueChanged.Invoke(value);
        }
    }
}
