// Stand-in for the Unity engine: AnimationCurve, keys evaluated with Hermite interpolation and clamped ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public Keyframe[] keys
        {
            get { return _keys.ToArray(); }
            set { SetKeys(value); }
        }

        public int length { get { return _keys.Count; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            var tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            var index = 0;
            while (index < _keys.Count && _keys[index].time < key.time)
            {
                index++;
            }
            if (index < _keys.Count && _keys[index].time == key.time)
            {
                return -1;
            }
            _keys.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            var count = _keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            // Times before the first key or after the last key always clamp to that key's value
            // here. Unity applies the curve's preWrapMode and postWrapMode, which can also loop or
            // ping-pong.
            if (count == 1 || time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            if (time >= _keys[count - 1].time)
            {
                return _keys[count - 1].value;
            }
            var i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }
            var k0 = _keys[i - 1];
            var k1 = _keys[i];
            var dx = k1.time - k0.time;
            if (dx <= 0f)
            {
                return k1.value;
            }
            var m0 = k0.outTangent * dx;
            var m1 = k1.inTangent * dx;
            if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1))
            {
                return k0.value;
            }
            // Cubic Hermite basis on t in [0, 1]
            var t = (time - k0.time) / dx;
            var t2 = t * t;
            var t3 = t2 * t;
            var a = 2f * t3 - 3f * t2 + 1f;
            var b = t3 - 2f * t2 + t;
            var c = t3 - t2;
            var d = -2f * t3 + 3f * t2;
            return a * k0.value + b * m0 + c * m1 + d * k1.value;
        }

        private void SetKeys(Keyframe[] keys)
        {
            _keys.Clear();
            if (keys == null)
            {
                return;
            }
            var ordered = new List<Keyframe>(keys);
            for (var i = 1; i < ordered.Count; i++)
            {
                var key = ordered[i];
                var j = i - 1;
                while (j >= 0 && ordered[j].time > key.time)
                {
                    ordered[j + 1] = ordered[j];
                    j--;
                }
                ordered[j + 1] = key;
            }
            _keys.AddRange(ordered);
        }
    }
}
