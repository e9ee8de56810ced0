/*
 * Plays spoken lines. Each request takes an audio source by name, registers a new playback item
 * and starts loading its clip. The clip is a localized one loaded asynchronously, or a placeholder
 * clip from the audio settings when none is found. Each timed update advances every item, unloads
 * finished non-placeholder clips and then drops all finished items.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.Audio
{
	public class SpeechModule : AbstractAudioModule
	{
		private readonly IAudioResourceProvider _resourceProvider;
		private List<SpeechPlacbackItem> _speeches = new List<SpeechPlacbackItem>();
		private AudioClip _dummyAudioClip;

		public SpeechModule(ISoundManager soundManager, AudioModuleAudioSettings settings, GlobalAudioSettings audioSettings, IAudioResourceProvider resourceProvider) : base(soundManager, settings, audioSettings, resourceProvider)
		{
			_resourceProvider = resourceProvider;
			_dummyAudioClip = audioSettings.DummySpeechClip;
		}

		public override void TimedUpdate(float dt)
		{
			base.TimedUpdate(dt);
			foreach(var speech in _speeches)
			{
				speech.TimedUpdate(dt);
				if (speech.IsDone)
				{
					// The placeholder clip belongs to the shared settings, so only loaded clips
					// are unloaded.
					if (!speech.IsDummyPlayback && speech.Clip != null)
						Resources.UnloadAsset(speech.Clip);
				}
			}
			// Finished items are removed after the loop, since changing the list during foreach
			// would break the enumeration.
			_speeches.RemoveAll((s) => s.IsDone);
		}

		public SpeechPlacbackItem PlaySpeech(Transform target, ISpokenTextComponent speech)
		{
			// Either casing of the type sends playback to the internal-voice source.
			var internalVoice = speech.HasType("internal") || speech.HasType("Internal");

			var playback = new SpeechPlacbackItem(target, internalVoice? GetItem("InternalVoiceAudioSource", null) :GetItem(string.Empty, null));
			_speeches.Add(playback);

			LoadAudioClip(speech.GetAssetId(), playback.SetClip);

			return playback;
		}

		public SpeechPlacbackItem PlayCutsceneSpeech(string soundId)
		{
			// Unlike PlaySpeech, a missing id yields null and no item, rather than the placeholder
			// clip.
			if (!HasSpeech(soundId))
				return null;

			var playback =  new SpeechPlacbackItem(null, GetItem("2DAudioSource", null));
			_speeches.Add(playback);

			LoadAudioClip(soundId, playback.SetClip);

			return playback;
		}

		private void LoadAudioClip(string audioId, System.Func<AudioClip, bool, bool> onLoaded)
		{
			if(_resourceProvider.HasLocalizedSpeech(audioId))
			{
				_resourceProvider.GetLocalizedSpeechAsync(audioId, (clip) =>
				{
					// A false return means the clip was not taken, so it is unloaded here instead
					// of staying in memory.
					if (!onLoaded(clip, false))
					{
						Resources.UnloadAsset(clip);
					}
				});
			}
			else
			{
				Debug.LogWarning("Speech '" + audioId + "' was not found!");
				// The true flag goes with the placeholder clip and false with loaded clips; the
				// callback's result is ignored here.
				onLoaded(_dummyAudioClip, true);
			}
		}

		private bool HasSpeech(string audioId)
		{
			return _resourceProvider.HasLocalizedSpeech(audioId);
		}
	}
}
