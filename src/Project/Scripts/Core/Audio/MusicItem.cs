/*
 * Models one music track as a state machine driven by Update. Play attaches an AudioSource and
 * either starts loading the clip or waits out a delay, and the load callback starts the source.
 * Each Update then reacts to the track ending, counts down a delay, or fades out after Stop.
 * Update returns true once the item is finished and its clip detached, which MusicPlayer uses to
 * drop it and start the next queued track. Play must come before Update because every state except
 * Idle relies on the source it sets.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Audio
{
	public class MusicItem
	{
		public enum MusicState
		{
			Idle,
			Playing,
			Paused,
			Canceled,
			Loading
		}

		public enum MusicPlayMode
		{
			Once,
			Loop,
			LoopDelayed
		}

		private IResourceManager _resManager;
		private string _musicId;
		private int _priority;
		private float _minDelay;
		private float _maxDelay;
		private float _fadeTime;
		private float _volume;
		private float _maxVolume;
		private MusicState _state;
		private MusicPlayMode _playMode;
		private readonly string _mixerName;
		private AudioSource _source;
		private float _currentDelay;

		public MusicItem(IResourceManager resManager, MusicRequest requester)
		{
			_resManager = resManager;
			_musicId = requester.musicId;
			_priority = requester.priority;
			_minDelay = requester.minDelay;
			_maxDelay = requester.maxDelay;
			_playMode = requester.playMode;
			_fadeTime = requester.fadeTime;
			_mixerName = requester.mixerName;
			_volume = requester.volume;
			// _maxVolume is the volume a clip starts at; Play copies _volume into it again.
			_maxVolume = _volume;
			_state = MusicState.Idle;
		}

		/// <summary>
		/// Delays stay at 0 with this constructor, and only Once or Loop can be chosen.
		/// </summary>
		public MusicItem(IResourceManager resManager, string musicId, int priority, string mixerName, float volume = 1.0f, float fade = 1.0f, bool loop = false)
		{
			_resManager = resManager;
			_musicId = musicId;
			_priority = priority;
			_playMode = loop ? MusicPlayMode.Loop : MusicPlayMode.Once;
			_fadeTime = fade;
			_mixerName = mixerName;
			_volume = volume;
			_maxVolume = _volume;
			_state = MusicItem.MusicState.Idle;
		}
		
		public string MusicId
		{
			get { return _musicId; }
		}

		public int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public float FadeTime
		{
			get { return _fadeTime; }
		}

		public float Volume
		{
			get { return _volume; }
		}

		public string MixerName
		{
			get { return _mixerName; }
		}

		/// <summary>
		/// Copies the settings of another request for the same track while keeping this item's
		/// source, state and clip; a new volume only takes effect the next time the clip starts.
		/// </summary>
		public void Apply(MusicItem item)
		{
			_priority = item._priority;
			_playMode = item._playMode;
			_fadeTime = item._fadeTime;
			_volume = item._volume;
			_maxVolume = item._maxVolume;
		}

		public void Play(AudioSource source, AudioMixerGroup mixerGroup, float delay)
		{
			_source = source;
			if (_source.outputAudioMixerGroup != mixerGroup)
			{
				_source.outputAudioMixerGroup = mixerGroup;
			}
			_maxVolume = _volume;
			if (delay > 0)
			{
				PausePlayback(delay);
			}
			else
			{
				StartPlayback();
			}
		}

		private void StartPlayback()
		{
			// The item stays in Loading, where Update does nothing, until OnMusicLoaded runs.
			_resManager.GetMusicAsync(_musicId, OnMusicLoaded);
			_state = MusicState.Loading;
		}

		private void OnMusicLoaded(AudioClip music)
		{
			// A Stop during loading marks the item Canceled, so a clip that arrives late is not
			// played.
			if (_state != MusicState.Canceled)
			{
				if (music == null)
				{
					Debug.LogWarning("Music '" + _musicId + "' was not found");
					// Forcing Once means the next Update finishes the item instead of requesting
					// the missing clip again.
					_playMode = MusicPlayMode.Once;
				}
				_source.clip = music;
				_source.volume = _maxVolume;
				
				_source.pitch = 1;
				// Only Loop makes the source loop; LoopDelayed plays once and Update then
				// schedules the gap.
				_source.loop = _playMode == MusicPlayMode.Loop;
				_source.Play();

				_state = MusicState.Playing;
			}
		}

		private void PausePlayback(float delay)
		{
			_state = MusicState.Paused;
			_currentDelay = delay;
		}

		public void Stop(float fadeTime)
		{
			_state = MusicState.Canceled;
			_currentDelay = fadeTime;
		}

		public bool Update(float deltaTime)
		{
			if (_state == MusicState.Playing && !_source.isPlaying)
			{
				switch (_playMode)
				{
					case MusicPlayMode.Loop:
						StartPlayback();
						break;
					case MusicPlayMode.LoopDelayed:
						// Picks a gap between minDelay and maxDelay seconds, such as 60 to 360
						// with the MusicRequest defaults.
						PausePlayback(Random.Range(_minDelay, _maxDelay));
						break;
					default:
						Unload();
						return true;
				}
			}
			else if (_state == MusicState.Paused)
			{
				if (_currentDelay > 0)
				{
					_currentDelay -= deltaTime;
				}
				else
				{
					StartPlayback();
				}
			}
			else if (_state == MusicState.Canceled)
			{
				if (_currentDelay > 0)
				{
					// Each step removes volume divided by the remaining time, times dt, which is a
					// linear fade. For example, volume 0.8 with 2 s left and dt 0.5 goes 0.6, 0.4,
					// 0.2, 0.
					_source.volume -= _source.volume / _currentDelay * deltaTime;
					_currentDelay -= deltaTime;
				}
				else
				{
					// With a fade of 0 the source stops and the item finishes on the very next
					// Update.
					_source.Stop();
					Unload();
					return true;
				}
			}

			return false;
		}

		private void Unload()
		{
			if (_source != null && _source.clip != null)
			{
				_source.clip = null;
			}
		}

		public bool IsPlaying
		{
			get { return _state == MusicState.Playing; }
		}
	}
}
