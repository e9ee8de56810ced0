/*
 * Keeps at most one current MusicItem plus a queue and uses priority to decide whether a new
 * request replaces the current one. With nothing current, Play replaces the queue if the request
 * wins against its head. Otherwise it queues the request and stops the current track with the new
 * fade. Update advances the current item, and once it reports finished, dequeues the next one and
 * starts it after half its fade time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Audio
{
	public class MusicPlayer
	{
		private AudioSource _source;
		private MusicItem _currentMusic;
		private Queue<MusicItem> _musicQueue;
		private AbstractAudioModule _audioModule;

		public MusicPlayer(AudioSource source, AbstractAudioModule audioModule)
		{
			_source = source;
			_musicQueue = new Queue<MusicItem>();
			_audioModule = audioModule;
		}

		public MusicItem CurrentMusic
		{
			get { return _currentMusic; }
		}

		public void Play(MusicItem item, bool force = false)
		{
			if (item == null)
			{
				return;
			}
			Debug.Log("[music]Try to play music " + item.MusicId);

			if (_currentMusic == null)
			{
				// the queued track hasn't started yet, so the request competes with it
				if (_musicQueue.Count == 0 || item.Priority >= _musicQueue.Peek().Priority || force)
				{
					_musicQueue.Clear();
					Enqueue(item);
				}
				Debug.Log("[music]empty queue");
				return;
			}

			// cancel current track, enqueue new track.
			if (_currentMusic != null)
			{
				// A request for the track already playing updates its settings instead of
				// restarting it; a matching id that is still loading or paused goes on to the
				// priority check.
				if (_currentMusic.MusicId == item.MusicId && _currentMusic.IsPlaying)
				{
					_currentMusic.Apply(item);
					Debug.Log("[music]same music id");
					return;
				}

				// Lower-priority requests are dropped unless forced; equal priority replaces the
				// current track.
				if (item.Priority >= _currentMusic.Priority || force)
				{
					_musicQueue.Clear();
					Enqueue(item);
					_currentMusic.Stop(item.FadeTime);
					Debug.Log("[music]higher or same priority");
					if (item.FadeTime == 0)
					{
						// With no fade, this finishes the stopped item and starts the new one at
						// once, rather than waiting for the next frame.
						Update(0);
					}

				}
			}
		}

		public void Enqueue(MusicItem item)
		{
			if (item == null)
			{
				return;
			}
			_musicQueue.Enqueue(item);
		}

		public void Stop(float fadeTime)
		{
			if (_currentMusic != null)
			{
				_currentMusic.Stop(fadeTime);
			}
		}

		public void StopAll(float fadeTime)
		{
			_musicQueue.Clear();
			Stop(fadeTime);
		}

		public void Update(float deltaTime)
		{
			if (_currentMusic != null && _currentMusic.Update(deltaTime))
			{
				_currentMusic = null;
			}

			if (_currentMusic == null && _musicQueue.Count > 0)
			{
				_currentMusic = _musicQueue.Dequeue();
				// The start delay is half the fade time; for example, a 2 s fade waits 1 s in
				// Paused before loading.
				_currentMusic.Play(_source, _audioModule.GetChannel(_currentMusic.MixerName), _currentMusic.FadeTime * 0.5f);

			}
		}

		internal void ResetPriority()
		{
			if (_currentMusic != null)
			{
				// With priority 0, any later request with a non-negative priority replaces the
				// current track.
				_currentMusic.Priority = 0;
			}
		}
	}
}
