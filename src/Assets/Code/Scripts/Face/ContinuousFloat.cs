/*
 * Moves a float toward a target by at most ChangePerSecond times deltaTime per call, kept within
 * MinValue..MaxValue; the two-argument constructor leaves it unbounded.
 */
using UnityEngine;

namespace GalsaNia.Emotion {
	public class ContinuousFloat {
		public float Value;
		public float MinValue;
		public float MaxValue;
		public float ChangePerSecond;

		public ContinuousFloat(float value, float changePerSecond) : this(value, changePerSecond, float.MinValue, float.MaxValue) {}

		public ContinuousFloat(float value, float changePerSecond, float minValue, float maxValue) {
			MinValue = minValue;
			MaxValue = maxValue;
			ChangePerSecond = changePerSecond;
			Value = Mathf.Clamp(value, minValue, maxValue);
		}

		public void Change(float target, float deltaTime) {
			Change(target, deltaTime, ChangePerSecond);
		}

		public void Change(float target, float deltaTime, float changePerSecond) {
			target = Mathf.Clamp(target, MinValue, MaxValue);
			// MoveTowards never overshoots: going from 0 toward 1 at rate 2, deltaTime 0.25 gives
			// 0.5 and then 1.
			Value = Mathf.MoveTowards(Value, target, changePerSecond * deltaTime);
		}
	}
}
