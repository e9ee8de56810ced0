/*
 * Wraps one AudioSource handed out by AudioPlaybackItemPool. An Activate overload assigns a clip,
 * optionally taken from an AudioCollection and optionally placed at a position, and starts
 * playback. The per-frame Update runs an optional fade-out, keeps the playback time in step with
 * an optional time function, and returns the item to its pool once it has stopped. Initialize must
 * run before any other member because it fetches the AudioSource they all use. Reset writes fixed
 * source settings and clears all per-playback state, both at initialization and at release.
 */
using System;
using UnityEngine;

namespace GalsaNia.Audio
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioPlaybackItem : MonoBehaviour
	{
		private bool _managed = true;
		public bool CanBePaused = true;
		private AudioPlaybackItemPool _owner;
		private AudioSource _source;
		private bool _paused;
		private float _FadeOut;
		private float _currentFade;
		private bool _stop;
		private Func<float> _syncronizer;

		public AudioSource Source
		{
			get { return _source; }
		}

		public bool Done
		{
			// A null clip counts as done at once, a clip that is still loading counts as not done
			// even though the source is silent, and a paused source is never done.
			get
			{
				if (_source.clip == null)
				{
					return true;
				}
				if (_source.clip.loadState == AudioDataLoadState.Loading)
				{
					// not done while clip is loading
					return false;
				}

				if (!_paused && !_source.isPlaying)
				{
					return true;
				}

				return false;
			}
		}

		public void Initialize(AudioPlaybackItemPool owner)
		{
			_owner = owner;
			_source = GetComponent<AudioSource>();
			Reset();
		}

		public void SetSyncronizer(Func<float> syncronizer)
		{
			_syncronizer = syncronizer;
		}

		public void SetPosition(Vector3 position)
		{
			transform.position = position;
			// Placing the item also makes the source half spatial; Reset sets the blend back to 0.
			_source.spatialBlend = 0.5f;
		}


		public void Activate(AudioClip clip)
		{
			if (clip != null && clip.loadState != AudioDataLoadState.Loaded)
			{
				Debug.LogWarning("Clip '" + clip.name + "' loadState is " + clip.loadState);
			}

			enabled = true;
			_source.clip = clip;
			_source.Play();
		}
		public void Activate(AudioClip clip, ulong delay)
		{
			if (clip != null && clip.loadState != AudioDataLoadState.Loaded)
			{
				Debug.LogWarning("Clip '" + clip.name + "' loadState is " + clip.loadState);
			}

			enabled = true;
			_source.clip = clip;
			_source.Play(delay);
			// The time is set to 0 after scheduling, so playback starts from the beginning of the
			// clip.
			_source.time = 0;
		}


		public void Activate(AudioClip clip, Vector3 position)
		{
			SetPosition(position);
			Activate(clip);
		}

		public void Activate(AudioCollection collection)
		{
			var clip = collection.GetClip();
			collection.ApplySettings(Source);
			Activate(clip);
		}

		public void Activate(AudioCollection collection, Vector3 position)
		{
			var clip = collection.GetClip();
			SetPosition(position);
			collection.ApplySettings(Source);
			Activate(clip);
		}

		/// <summary>
		/// Claims the ownership of this object from the initiating pool.
		/// After calling this method the caller must call Release manually.
		/// </summary>
		public void Claim()
		{
			_managed = false;
		}


		/// <summary>
		/// Only schedules the fade. Update then sets the volume to the remaining fraction of the
		/// delay and stops the source when it runs out. For example, a delay of 2 gives volume 0.5
		/// after 1 s of playing.
		/// </summary>
		public void Deactivate(float delay)
		{
			_stop = true;
			_FadeOut = delay;
			_currentFade = delay;

		}

		public void Deactivate()
		{
			_stop = false;
			if (_source.isPlaying)
			{
				_source.Stop();
			}
		}

		public void Update()
		{
			if (_stop)
			{
				if (_currentFade >= 0)
				{
					// Fade time only advances while the source is playing, so a paused source
					// keeps its current fade level.
					_currentFade -= Time.unscaledDeltaTime * (Source.isPlaying ? 1 : 0);
					if (_currentFade < 0)
					{
						Deactivate();
					}
					else
					{
						Source.volume = _currentFade/_FadeOut;
					}

				}
			}
			// Auto-release applies only to items that were not claimed, are not paused or playing,
			// and are not waiting on a clip that is still loading.
			if (!_paused && !_source.isPlaying && _managed
				&& !(_source.clip != null && _source.clip.loadState == AudioDataLoadState.Loading))
			{
				Release();
			}
			if (_syncronizer != null)
			{
				if (_source.clip != null && _source.clip.loadState == AudioDataLoadState.Loaded)
				{
					var goalTime = _syncronizer();
					var sourceTime = _source.time;
					var delta = Mathf.Abs(goalTime - sourceTime);
					// Seeks only when the target lies inside the clip and the drift is at least
					// 0.1 s. For example, a goal of 5.30 against 5.15 jumps to 5.30, while 5.30
					// against 5.25 is left alone.
					if (goalTime > 0 && goalTime <= _source.clip.length && delta >= 0.1f)
					{
						Debug.Log(string.Format("syncronized clip '{0}' expected: {1:0.000} actual: {2:0.000}", _source.clip.name, goalTime, sourceTime));
						_source.time = goalTime;
					}
				}
			}
		}

		/// <summary>
		/// Reset runs first, and the pool's ApplyDefaultSettings then overwrites Reset's fixed
		/// values with the prefab defaults.
		/// </summary>
		public void Release()
		{
			Reset();
			_owner.Release(this);
		}

		private void Reset()
		{
			_source.clip = null;
			_source.volume = 1;
			_source.pitch = 1;
			_source.loop = false;
			_source.rolloffMode = AudioRolloffMode.Logarithmic;
			_source.minDistance = 450;
			_source.maxDistance = 500;
			_source.dopplerLevel = 1;
			_source.spatialBlend = 0;
			_source.time = 0;
			_source.outputAudioMixerGroup = null;
			enabled = false;
			_paused = false;
			_managed = true;

			_FadeOut = 0;
			_currentFade = 0;
			_stop = false;
			_syncronizer = null;
		}

		public void Pause()
		{
			// When CanBePaused is false, Pause and UnPause do nothing; the pool sets it back to
			// true each time it hands the item out.
			if (CanBePaused)
			{
				_paused = true;
				_source.Pause();
			}
		}

		public void UnPause()
		{
			if (CanBePaused)
			{
				_paused = false;
				_source.UnPause();
			}
		}
	}
}
