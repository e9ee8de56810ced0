/*
 * Alternates a value between its limits: while _countdown is positive and Frequency is above zero
 * it calls Change toward MaxValue, otherwise toward MinValue.
 */
using System;
using UnityEngine;

namespace GalsaNia.Emotion {
	public class RandomExpression : ContinuousFloat {
		public float Duration = 0;
		public float Frequency = 0.1f;
		private float _countdown = 0;

		public RandomExpression() : base(0, 1, 0, 1) {}

		public void Update(float deltaTime) {
			_countdown += deltaTime;

			if (_countdown > 0 && Frequency > 0) {
				Change(MaxValue, deltaTime);

				if (Value == MaxValue && _countdown > Duration) {
					// With Frequency 0.1 the countdown restarts between -2.6 and -15.1 seconds.
					_countdown = -Frequency - UnityEngine.Random.Range(0.25f, 1.5f) / Frequency;
				}
			} else {
				Change(MinValue, deltaTime);
			}
		}
	}
}
