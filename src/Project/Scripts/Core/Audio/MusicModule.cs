/*
 * Plays music through one persistent AudioSource created in Initialize, driven by a MusicPlayer on
 * every timed update. SetSceneMusic only remembers the scene's request; the request becomes a
 * fresh MusicItem and is played when a context-changed message arrives. The command methods wrap
 * play, stop and enqueue requests in MusicItems for the player.
 */
using System;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Audio
{
	public class MusicModule : AbstractAudioModule
	{
		private IResourceManager _resourceManager;
		private MusicPlayer _player;
		private AudioSource _src;
		private MusicRequest _currentSceneTrack;

		public MusicModule(ISoundManager soundManager, IResourceManager resourceManager, AudioModuleAudioSettings settings, GlobalAudioSettings globalSettings) : base(soundManager, settings, globalSettings, null)
		{
			_resourceManager = resourceManager;

			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<CurrentContextChangedMessage>(OnContextChanged);
		}

		private void OnContextChanged(CurrentContextChangedMessage obj)
		{
			// If no scene music was set, GetMusicItem returns null and MusicPlayer.Play ignores
			// it.
			PlayMusic(GetMusicItem(_currentSceneTrack), false);
		}

		public override void Initialize()
		{
			base.Initialize();

			// The module's Mixer is the initial output; MusicItem.Play switches to the item's
			// named channel when it differs.
			_src = CreatePersistentSource("## music ##", Mixer);
			_player = new MusicPlayer(_src, this);
		}

		private AudioSource CreatePersistentSource(string name, AudioMixerGroup mixer)
		{
			var go = new GameObject(name);
			GameObject.DontDestroyOnLoad(go);
			var src = go.AddComponent<AudioSource>();
			src.outputAudioMixerGroup = mixer;
			return src;
		}

		public override void TimedUpdate(float dt)
		{
			base.TimedUpdate(dt);
			// The player runs on unscaled time, so fades and delays continue while the game is
			// paused or slowed; dt goes only to the base class.
			_player.Update(Time.unscaledDeltaTime);
		}

		private void PlayMusic(MusicItem item, bool force = false)
		{
			_player.Play(item, force);
		}

		private void EnqueueMusic(MusicItem item)
		{
			_player.Enqueue(item);
		}

		public void SetSceneMusic(MusicRequest musicRequest)
		{
			_currentSceneTrack = musicRequest;
		}

		private MusicItem GetMusicItem(MusicRequest musicRequest)
		{
			if (musicRequest == null)
			{
				return null;
			}
			return new MusicItem(_resourceManager, musicRequest);
		}

		#region Commands

		internal void PlayMusic(int priority, string musicId, string mixerName, float fadeTime, bool loop)
		{
			PlayMusic(new MusicItem(_resourceManager, musicId, priority, mixerName, 1, fadeTime, loop), false);
		}

		internal void StopMusic(float fadeTime)
		{
			_player.Stop(fadeTime);
		}

		public void EnqueueMusic(string musicId, string mixerName)
		{
			// Queued tracks get priority 0 and no fade, so they start directly after the current
			// one without a half-fade delay.
			EnqueueMusic(new MusicItem(_resourceManager, musicId, 0, mixerName, 1, 0, false));
		}
		#endregion
	}
}
