using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Audio
{
	/// <summary>
	/// Asset holding the mixer groups, per-module settings and snapshots that the audio modules
	/// read at runtime.
	/// </summary>
	public class GlobalAudioSettings : ScriptableObject
	{
		public AudioMixerGroup MasterGroup;
		public AudioModuleAudioSettings MusicModule;
		public AudioModuleAudioSettings SfxModule;
		public AudioModuleAudioSettings StepSoundModule;
		public AudioModuleAudioSettings SpeechModule;
		public UIAudioModuleAudioSettings UIModule;
		public VisionAudioModuleSettings VisionModule;

		public CharacterAudioSettings CharacterAudioSettings;

		/// <summary>
		/// An array of additional <see cref="AudioMixerGroup">AudioMixerGroups</see> that are assigned to the individual <see cref="AudioModule"/> instances at runtime.
		/// </summary>
		public AudioMixerGroup[] AdditionalMixerGroups;
		/// <summary>
		/// An array of prefabs to be instantiated at runtime.
		/// </summary>
		public GameObject[] AudioSourcePrefabs;

		public float DefaultListenerHeight = 1.9f;
		public float DefaultListenerFront = 1.2f;

		public AudioMixerSnapshot DefaultSnapshot;
		public AudioMixerSnapshot DampOnSpeechSnapshot;
		public AudioMixerSnapshot LoadingSnaphot;

		public bool DefaultListenerFrontCamera;
		public AudioClip DummySpeechClip;
	}
}
