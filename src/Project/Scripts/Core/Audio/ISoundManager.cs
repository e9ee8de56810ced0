/*
 * Declares the sound service's contract. It exposes the global audio settings and the vision
 * module, and plays sounds, UI sounds, speech tied to a transform, cutscene speech, and music with
 * a priority, fade time and looping. It also takes scene music requests, blocks SFX for a single
 * playback item and fades all SFX. Playback calls return an item for the started sound or speech.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;

namespace GalsaNia.Audio
{
	public interface ISoundManager
	{
		GlobalAudioSettings AudioSettings { get; }

		VisionAudioModule VisionModule { get; }

		AudioPlaybackItem GetPlaybackItem(string prefabName);

		GameObject InstantiateAudioSourcePrefab(string name, Transform parent);

		AudioPlaybackItem PlaySound(string audioId, string prefabName, string mixerName);

		AudioPlaybackItem PlayUISound(UISoundType type, string prefabName = null, string mixerName = null);

		SpeechPlacbackItem PlaySpeech(Transform target, ISpokenTextComponent speech);

		SpeechPlacbackItem PlayCutsceneSpeech(string soundId);

		void PlayMusic(int priority, string musicId, string mixerName = null, float fadeTime = 0.5f, bool loop = true);

		void StopMusic(float fadeTime);

		void SetSceneMusic(MusicRequest musicRequest);

		void BlockSfxPlayback(AudioPlaybackItem item);

		void FadeSfx(float duration, bool enabled);
	}
}
