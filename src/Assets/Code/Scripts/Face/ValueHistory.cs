/*
 * Stores time-stamped float samples for a limited retention period and answers interpolated
 * queries over them. Record stamps each value with Time.time, rejects values whose time does not
 * advance past the last one, and then drops entries older than the period. GetMean treats the
 * samples as straight-line segments. For each segment overlapping the query range, it takes the
 * value at the overlap's midpoint, weighted by the overlap's share of the range. Parts of the
 * range with no segment add nothing, and fewer than two samples give 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace GalsaNia.Emotion
{
	class ValueHistory {
		public float _retentionPeriod = 1;

		private class ValueData {
			public float Time;
			public float Value;

			public ValueData(float value, float time) {
				Time = time;
				Value = value;
			}
		}

		private Queue<ValueData> _recordings = new Queue<ValueData>();

		public ValueHistory(float retentionPeriod) {
			_retentionPeriod = retentionPeriod;
		}

		public float GetValue(float t) {
			// With t1 equal to t2, GetMean returns the interpolated value of the first segment
			// that contains t.
			return GetMean(t, t);
		}

		public float GetMean(float t1, float t2) {
			ValueData prev = null;

			var mean = 0f;

			foreach (var curr in _recordings) {
				if (prev != null) {
					// Skips segments lying wholly before t1 or after t2.
					if (curr.Time < t1 || prev.Time > t2) {
						prev = curr;
						continue;
					}

					var time = Math.Max(prev.Time, t1);
					var nextTime = Math.Min(curr.Time, t2);

					var currValue = prev.Value;
					var valueDiff = curr.Value - currValue;

					// Example: samples (0 s, 0) and (1 s, 2) queried over 0–1 s give midpoint 0.5,
					// factor 0.5 and value 1. The timespan is 1, so the mean is 1.
					var factor = (0.5f*(time + nextTime) - prev.Time) / (curr.Time - prev.Time); // calculate factor for starting value

					var value = currValue + factor * valueDiff;

					if (t2 > t1) {
						var timespan = (nextTime - time) / (t2 - t1);
						mean += timespan * value;
					} else {
						return value;
					}
				}

				prev = curr;
			}

			return mean;
		}

		public float Current { get { return _recordings.Any() ? _recordings.Last().Value : 0; } }

		/// <summary>
		/// Requires at least one recording, because First and Last throw on an empty queue.
		/// </summary>
		public float Average { get { return GetMean(_recordings.First().Time, _recordings.Last().Time); } }

		public float Max { get { return _recordings.Any() ? _recordings.OrderByDescending((ValueData vd) => vd.Value).First().Value : 0; } }

		public float Min { get { return _recordings.Any() ? _recordings.OrderBy((ValueData vd) => vd.Value).First().Value : 0; } }

		public void Clear() {
			_recordings.Clear();
		}

		public void Record(float value) {
			var record = new ValueData(value, Time.time);
			if (_recordings.Any() && record.Time <= _recordings.Last().Time) {
				var timePoint1 = _recordings.Last().Time.ToString("0.00000");
				var timePoint2 = record.Time.ToString("0.00000");
				Debug.LogError("Dropping ValueData. " + timePoint1 + " <= " + timePoint2);
				return;
			}
			_recordings.Enqueue(record);
			DropObsoleteEntries(Time.time);
		}

		private void DropObsoleteEntries(float time) {
			while (_recordings.Count > 0 && _recordings.Peek().Time < time - _retentionPeriod) {
				_recordings.Dequeue();
			}
		}
	}
}
