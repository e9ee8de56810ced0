/*
 * Animates a character's face every frame: lip-sync mouth shapes driven by the loudness of the
 * playing speech clip, random blinks and look variations, head nods that follow speech accents,
 * and eye saccades around a focus point. Awake caches the bones moved by expression 0 and fills
 * _weights, which maps expression indices to animated weights. Update advances the blink and look
 * timers. LateUpdate runs after the Animator has posed the skeleton; it measures the audio RMS
 * once and feeds it to expression blending, then head nod, then eye rotation.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalsaNia.Emotion {
	[AddComponentMenu("GalsaNia/Character/Face")]
	public class FacialController : MonoBehaviour, ISpeachBehaviour {
		/// <summary>
		/// Stored by SetSpeechProvider; no other shown member reads it.
		/// </summary>
		private ISpeachProvider _speaker;

		public float SpeakSpeed = 10;
		public float SpeakStyle = 3;
		public float SpeakStrength = 1.5f;

		public TextAsset ExpressionSource;

		public float BlinkFrequency = 0.15f;
		public float BlinkSpeed = 12;

		public int LookVariationCount = 3;

		public bool DEBUG_OffsetPrint = false;
		public bool DEBUG_OffsetNormal = false;
		public int DEBUG_Expression = -1;
		public float DEBUG_Weight = 1;

		private const int Phoneme_M = 0;
		private const int Phoneme_A = 1;
		private const int Phoneme_E = 2;
		private const int Phoneme_O = 3;
		private const int Eyes_Shut = 4;
		private const int Look_Variation_Start = 5;

		/// <summary>
		/// Keyed by index into _expressions: the four phonemes, Eyes_Shut, and at most one
		/// Look_Variation_Start + n entry at a time. LateUpdateExpressions applies every entry each
		/// frame.
		/// </summary>
		private Dictionary<int, ContinuousFloat> _weights = new Dictionary<int, ContinuousFloat>();
		/// <summary>
		/// Starts at -1 so the first RandomizeLookExpression step of 1 or 2 picks variation 0 or 1.
		/// </summary>
		private int _currentLookVariation = -1;

		/// <summary>
		/// LastStart is the bone position before this component applied expressions; LastEnd is
		/// where it left the bone last frame, null until the first blend.
		/// </summary>
		private class ExpressionCache {
			public Transform Transform;
			public Vector3 LastStart;
			public Vector3? LastEnd;
		}
		private List<ExpressionCache> _expressionCache = new List<ExpressionCache>();

		public SerializableFacialExpressionSet _expressions = new SerializableFacialExpressionSet();
        private RandomExpression _blinkExpression;
		private RandomExpression _lookExpression;

		/// <summary>
		/// Keeps one second of audio levels, which covers the 0.4 s window LateUpdateHeadNod reads
		/// back.
		/// </summary>
		private ValueHistory _talkLevel = new ValueHistory(1);
		private ContinuousFloat _talkNod = new ContinuousFloat(0, 20);

		private float _sampleSum = 0;
		private float _sampleCount = 0;
		private float _speechMaxRms = 0;
		private float _speechAvgRms = 0;

		private AudioSource _currentSpeech = null;

        private IAnimationPlayer _animationPlayer;
		
		Quaternion oldRot;
		private bool _fixedUpdated;
		private float _avgTalkLevel;
		private float _nodSampleSum;
		private float _nodSampleCount;

		public float TalkNodStrength = 2;
		public Transform headBone;

		#region Focus

		// while not talking, focus point is moved around randomly in a certain area
		// (each saccade target is located on a random point on a cone circumference)
		// the focus zone rotation is calculated so that the cone center lies on the
		// (face normal) x (focus distance) unit vector
		public Transform LeftEyeBone, RightEyeBone;

		public float FocusDistance = 3;
		public float SaccadesPerSecond = 2;
		public float IdleFocusZone = 0.5f;
		public float TargetFocusZone = 0.2f;

		private float _focusZoneOffset;
		private float _focusZoneAngle;
		private float _nextSaccade = 0;
		private bool _focusEnabled = false;

		private ContinuousFloat _focusSpeed = new ContinuousFloat(0, 180);
		
		#endregion
		// called internally
		public virtual void SetSpeechProvider(ISpeachProvider provider) {
			_speaker = provider;
		}
        
		/// <summary>
		/// Scales an RMS level against a running average and peak of voiced samples. Example:
		/// voiced samples 0.2 then 0.4 give average 0.3 and max 0.4, so 0.4 / max(0.4, 0.9) ≈ 0.44.
		/// </summary>
		public float Normalize(float currentTalkLevel)
		{
			if (currentTalkLevel > 0.01)
			{
				_sampleSum += currentTalkLevel;
				++_sampleCount;
				_speechAvgRms = _sampleSum / _sampleCount;
				_speechMaxRms = Math.Max(currentTalkLevel, _speechMaxRms);

				return currentTalkLevel / Mathf.Max(_speechMaxRms, 3 * _speechAvgRms);
			}
			else
			{
				// On silence, the history collapses to one sample equal to the current average,
				// and the peak drops to that average. The next utterance then adapts quickly but
				// keeps the old loudness as a starting point.
				_sampleCount = 1;
				_sampleSum = _speechAvgRms;
				_speechMaxRms = _speechAvgRms;

				return 0;
			}
		}

        internal void SetCurrentSpeech(AudioSource source) {
            _currentSpeech = source;
        }

		#region MonoBehaviour methods

		public void Awake() {
            _animationPlayer = GetComponent<IAnimationPlayer>();

			// Only the frames of expression 0 are cached, so the hold logic covers just the bones
			// that expression moves.
			for (int i = 0; i < _expressions._expressions[0]._frames.Count; i++) {
				var frame = _expressions._expressions[0]._frames[i];
				_expressionCache.Add(new ExpressionCache() { Transform = frame.Target, LastStart = frame.Target.localPosition });
			}

			_weights[Phoneme_M] = new ContinuousFloat(0, 8, 0, 1);
			_weights[Phoneme_A] = new ContinuousFloat(0, 7, 0, 1);
			_weights[Phoneme_E] = new ContinuousFloat(0, 6, 0, 1);
			_weights[Phoneme_O] = new ContinuousFloat(0, 5, 0, 1);

            _blinkExpression = new RandomExpression();
			_blinkExpression.Frequency = BlinkFrequency;
            _blinkExpression.ChangePerSecond = BlinkSpeed;
            _weights[Eyes_Shut] = _blinkExpression;

            _lookExpression = new RandomExpression();
            _lookExpression.Frequency = 0.2f;
            RandomizeLookExpression();
		}

		public void Update() {
			if (Mathf.Approximately(Time.timeScale, 0))
			{
				return;
			}

			var delta = Time.deltaTime;

			_blinkExpression.Update(delta);

			if (LookVariationCount > 0) {
				var prev = _lookExpression.Value;

				_lookExpression.Update(delta);

				// A new look variation is picked only when the current one has faded back to zero
				// after being visible.
				if (prev > 0 && _lookExpression.Value == 0) {
					RandomizeLookExpression();
				}
			}
		}

		private void FixedUpdate() {
		    _fixedUpdated = true;
		}

		private void ForceAnimationFrame() {
			var position = gameObject.transform.position;
			var animator = GetComponent<Animator>();

			var clips = animator.GetCurrentAnimatorClipInfo(0);
			var state = animator.GetCurrentAnimatorStateInfo(0);

			foreach (var clip in clips) {
				clip.clip.SampleAnimation(gameObject, clip.clip.length * state.normalizedTime);
			}

			gameObject.transform.position = position;
		}

		private void RandomizeLookExpression() {
			if (LookVariationCount <= 0) return;

			for (int i = 0; i < LookVariationCount; i++) {
				_weights.Remove(Look_Variation_Start + i);
			}

			// Random.Range with int arguments excludes the max, so the step is 1 or 2. With three
			// variations the new index therefore always differs from the previous one.
			_currentLookVariation += Random.Range(1, 3);
			_currentLookVariation = _currentLookVariation % LookVariationCount;

			_lookExpression.ChangePerSecond = Random.Range(1.5f, 2.5f);
			_lookExpression.Duration = Random.Range(0.8f, 1.6f);

			_weights[Look_Variation_Start + _currentLookVariation] = _lookExpression;
		}

		public void LateUpdate() {
            if (Mathf.Approximately(Time.timeScale, 0)) {
                return;
            }

            if (IsDisabledByAnimation()) {
                return;
            }

		    // In AnimatePhysics mode the Animator poses bones only on physics steps. Frames
		    // without a FixedUpdate are skipped, so offsets are not stacked on a pose that was not
		    // refreshed.
		    var updateMode = GetComponent<Animator>().updateMode;
            if (updateMode == AnimatorUpdateMode.AnimatePhysics && _fixedUpdated == false) {
		        return;
		    }
            _fixedUpdated = false;

            var level = GetCurrentAudioLevel();
            LateUpdateExpressions(level, false);

			LateUpdateHeadNod(level);
            LateUpdateEyeMovement();
        }

        private bool IsDisabledByAnimation() {
            if (_animationPlayer != null && _animationPlayer.CurrentAnimation != null &&
                _animationPlayer.CurrentAnimation.Config.Properties.GetBoolProperty("OverrideExpression", false)) {
                return true;
            }
            return false;
        }
        #endregion
        #region Updaters

        private void LateUpdateExpressions(float cal, bool forceNormal) {
			// hold expression
			for (int i = 0; i < _expressionCache.Count; i++) {
				var exp = _expressionCache[i];
				if (exp.LastEnd != null && Vector3.Distance(exp.Transform.localPosition, exp.LastEnd.Value) < 0.001f) {
					exp.Transform.localPosition = exp.LastStart;
				} else {
					exp.LastStart = exp.Transform.localPosition;
				}
			}

			// debug
			if (DEBUG_OffsetNormal) {
				foreach (SerializableFacialExpressionSet.Frame frm in this._expressions[Look_Variation_Start]._frames) {
					var pos = (frm.Target.localPosition - frm.TotalPos).magnitude;
					var rot = (frm.Target.localRotation.eulerAngles - frm.TotalRot.eulerAngles).magnitude;
					Debug.LogFormat("{0} \t pos: {1:0.00} rot: {2:0.00}", frm.Target.name, pos, rot);
				}
				DEBUG_OffsetNormal = false;
			}

			// explicitly defined expression replaces all others
			if (DEBUG_Expression >= 0) {
				// Returns before the cache refresh below, so LastEnd keeps its value from the last
				// normal blend.
				_expressions[DEBUG_Expression].Apply(DEBUG_Weight);

				if (DEBUG_OffsetPrint) {
					foreach (SerializableFacialExpressionSet.Frame frm in _expressions[DEBUG_Expression]._frames) {
						var pos = (frm.Target.localPosition - frm.TotalPos).magnitude;
						var rot = (frm.Target.localRotation.eulerAngles - frm.TotalRot.eulerAngles).magnitude;
						Debug.LogFormat("{0} \t pos: {1:0.00} rot: {2:0.00} totalPos: {3:0.00}", frm.Target.name, pos, rot, frm.Position.magnitude);
					}
					DEBUG_OffsetPrint = false;
				}
				return;
			}

			if (forceNormal) {
				_expressions[0].Force();
			}

			var delta = Time.deltaTime;

			var normalTalkLevel = Normalize(cal);

			// The four phonemes use quarter-period phase shifts, so their peaks follow one another
			// during speech.
			_weights[Phoneme_M].Change(SampleWave(normalTalkLevel, 0)                , delta);
			_weights[Phoneme_A].Change(SampleWave(normalTalkLevel, (float)Math.PI / 2), delta);
			_weights[Phoneme_E].Change(SampleWave(normalTalkLevel, (float)Math.PI)	 , delta);
			_weights[Phoneme_O].Change(SampleWave(normalTalkLevel, (float)Math.PI / 2 * 3)  , delta);
				
			foreach (var pair in _weights) {
				_expressions[pair.Key].Apply(pair.Value.Value);
			}

			// store bone transforms for next update to check if expression can be hold
			for (int i = 0; i < _expressionCache.Count; i++) {
				var exp = _expressionCache[i];
				exp.LastEnd = exp.Transform.localPosition;
			}
		}
			
		private void LateUpdateHeadNod(float level) {
			// synthetic accent model
			_talkLevel.Record(level);

			// Running mean of voiced levels. After 100 samples the count is held at 100 and the
			// sum is rescaled, so new samples keep a fixed share of about 1/100.
			if (level > 0.01f) {
				_nodSampleSum += level;
				++_nodSampleCount;
				_avgTalkLevel = _nodSampleSum / _nodSampleCount;
				if (_nodSampleCount > 100) {
					_nodSampleCount = 100;
					_nodSampleSum = 100 * _avgTalkLevel;
				}
			}

			if (_avgTalkLevel <= 0.01f)
				return;

			var currentTime = Time.time;
			// Mean of the last 0.15 s minus the mean from 0.4 s to 0.15 s ago, relative to the
			// average level. It is positive when speech gets louder.
			var movingAverage = (_talkLevel.GetMean(currentTime - 0.15f, currentTime) - _talkLevel.GetMean(currentTime - 0.4f, currentTime - 0.15f)) / _avgTalkLevel;

			var value = 20 * movingAverage;

			// Shrinks small changes. For example, 0.1 gives 2 × 0.5 = 1. Negative values also pass
			// this test, so -0.3 gives -6 × 1.5 = -9.
			if (movingAverage < 0.2f)
				value *= 5 * Math.Abs(movingAverage);

			// Stronger accents let the nod move faster, e.g. 0.5 gives 3 + 3.75 = 6.75, and the
			// speed is capped at 25.
			var maxSpeed = Math.Min(25, 3 + 15 * movingAverage * movingAverage);
			
			_talkNod.Change (value, Time.deltaTime, maxSpeed);

			// The horizontal axis sweeps around over time, so nods tilt in changing directions
			// instead of always pitching forward.
			float angleBetweenFigureAndWorldForward = (Time.time+Mathf.Sin(Time.time*0.3f)) * 90;
			Vector3 rotationAxis = Quaternion.AngleAxis(angleBetweenFigureAndWorldForward, Vector3.up)*Vector3.forward;

			const float MAX_ANGLE = 25;

			float angle = Mathf.Clamp(TalkNodStrength * _talkNod.Value, -MAX_ANGLE, MAX_ANGLE);
            // The Animator overwrites the head bone before the next LateUpdate, so this rotation
            // does not build up frame to frame.
            headBone.Rotate(rotationAxis, angle);
		}

		private void LateUpdateEyeMovement()
		{
			// random saccade
			UpdateRandomFocus ();

			// focus on the chosen point
			var eyeTarget = CalculateFocusPos(true);

			// Turns each eye's -right axis, which is used as its forward axis, toward the target.
			// The rotation is applied in world space on top of the animated pose.
			var rot = Quaternion.FromToRotation(-LeftEyeBone.right, eyeTarget-LeftEyeBone.position);
			LeftEyeBone.rotation = rot*LeftEyeBone.rotation;

			rot = Quaternion.FromToRotation(-RightEyeBone.right, eyeTarget-RightEyeBone.position);
			RightEyeBone.rotation = rot*RightEyeBone.rotation;
		}

		private void UpdateRandomFocus()
		{
			// plan next saccade
			_nextSaccade -= Time.deltaTime;
			if (_nextSaccade < 0) {
				// Picks a random offset radius and angle around the cone axis. The radius stays
				// smaller while _focusEnabled is set.
				_focusZoneOffset = UnityEngine.Random.Range (0f, _focusEnabled ? TargetFocusZone : IdleFocusZone);
				_focusZoneAngle = UnityEngine.Random.Range (0f, 360f);

				var saccadeDuration = 1f / SaccadesPerSecond;
				// Jitters the interval by ±50 %. At 2 saccades per second the next one comes after
				// 0.25–0.75 s.
				_nextSaccade = UnityEngine.Random.Range (0.5f * saccadeDuration, 1.5f*saccadeDuration);
			}
		}

		// calculates the point the eyes are supposed to look at
		private Vector3 CalculateFocusPos(bool applyFocusZone)
		{
			// The left eye's forward axis stands in for the face direction of both eyes.
			var faceNormal = -LeftEyeBone.right;

			var origin = 0.5f * (LeftEyeBone.position + RightEyeBone.position);
			var focusEmpty = Vector3.zero;

			var localAxis = faceNormal;
			var focus = origin + FocusDistance * localAxis;

			// calculate focus zone relative to eye direction

			focusEmpty = Vector3.Cross (Vector3.right, localAxis).normalized;

			if (applyFocusZone)
				focus += Quaternion.AngleAxis (_focusZoneAngle, focusEmpty) * (_focusZoneOffset * localAxis);

			return focus;
		}

		private float SampleWave(float normalizedTalkLevel, float phaseShift)
		{
			var time = Time.time;
			// Clamp01 keeps only the positive half of the sine, and the SpeakStyle power sharpens
			// each peak. Example: a sine of 0.5 with style 3 gives 0.125, which is then scaled by
			// level and strength.
			return normalizedTalkLevel * SpeakStrength * Mathf.Pow(Mathf.Clamp01(Mathf.Sin(time * SpeakSpeed + phaseShift)), SpeakStyle);
		}

		private float[] _sampleBuffer = null;

		private float GetCurrentAudioLevel()
		{
			if (_currentSpeech != null && _currentSpeech.clip != null) {
				// At 44100 Hz this gives 4410, rounded to 4096 samples. The buffer is rebuilt only
				// when the clip's rate changes the size.
				int sampleCount = Mathf.ClosestPowerOfTwo(_currentSpeech.clip.frequency / 10); // about 1/10 of a second
				if (_sampleBuffer == null || _sampleBuffer.Length != sampleCount) {
					_sampleBuffer = new float[sampleCount];
				}

				_currentSpeech.GetOutputData(_sampleBuffer, 0);

				double sum = 0;
				foreach(var v in _sampleBuffer) {
					sum += v * v;
				}

				var rms = (float)Math.Sqrt(sum / sampleCount);
				// Root mean square of the latest channel-0 output samples, capped at 1.
				var result = Math.Min(rms, 1);
				return result;
			}
			else
			{
				return 0f;
			}
		}
		#endregion
	}
}
