/*
 * Acts as the central audio service: it builds the music, event, step, speech, UI and vision
 * modules from the package manager's global audio settings, routes public play and stop calls to
 * them, and ticks four of them each frame. Initialization is gated by MayInitialize and runs
 * module setup synchronously on the main thread before IsInitialized is set, so Update and volume
 * updates do nothing until then. Config change messages push the four volume settings into the
 * master mixer and any registered additional mixers, and switch the speaker mode. Pause messages
 * pause or resume active playback items across the per-prefab pools.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Entities;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Audio
{
	[InstantiateOnLoad]
	public class SoundManager : ISoundManager, IInitializable
	{
		public const string PARAM_VOL_MASTER = "Master_Config";
		public const string PARAM_VOL_SPEECH = "Speech_Config";
		public const string PARAM_VOL_MUSIC = "Music_Config";
		public const string PARAM_VOL_EFFECTS = "Sfx_Config";

		public const string DEFAULT_VOLUME = "80";

		public static float MUSIC_VOLUME_MOD = 0.55f;
		public static float EFFECT_VOLUME_MOD = 1f;
		public static float SPEECH_VOLUME_MOD = 1f;

		private GlobalAudioSettings _audioSettings;

		private AudioSource _narratorSource;
		private AudioSource _defaultSource;
		private MusicModule _musicModule;
		private EventSoundAudioModule _eventModule;
		private StepSoundModule _stepModule;
		private SpeechModule _speechModule;
		private UISoundAudioModule _uiModule;
		private VisionAudioModule _visionModule;
		private float _speechFactor = 1f;
		private float _effectFactor = 1f;
		private IResourceManager _resourceManager;

		private bool _isLoading;
		
		private bool _pause;

		/// <summary>
		/// Display names for speaker modes; Raw has no entry, so looking it up through
		/// GetSpeackerModeSettingsString throws.
		/// </summary>
		private static Dictionary<AudioSpeakerMode, string> _speakerModes = new Dictionary<AudioSpeakerMode, string>()
		{
			{AudioSpeakerMode.Mono, "Mono"},
			{AudioSpeakerMode.Stereo, "Stereo"},
			{AudioSpeakerMode.Quad, "Quad" },
			{AudioSpeakerMode.Surround, "Surround" },
			{AudioSpeakerMode.Mode5point1, "Surround 5.1" },
			{AudioSpeakerMode.Mode7point1, "Surround 7.1" },
			{AudioSpeakerMode.Prologic, "Prologic DTS" }
		};
		private Dictionary<string, string> _currentVolumes = new Dictionary<string, string>();
		/// <summary>
		/// One pool per audio source prefab name, created on first request by GetPoolForPrefab and
		/// walked by OnPauseChanged.
		/// </summary>
		private Dictionary<string, AudioPlaybackItemPool> _itemPools = new Dictionary<string, AudioPlaybackItemPool>();
		private bool _inCreditsScene;
		private IResourcePackageManager _packageManager;
		private IAudioResourceProvider _audioResourceProvider;
		private IJobSystem _jobSystem;
		private IConfig _config;
		/// <summary>
		/// Extra mixer groups whose mixers receive the same volume parameters as the master group
		/// in SetVolume.
		/// </summary>
		private HashSet<AudioMixerGroup> _additionalMasterGroups = new HashSet<AudioMixerGroup>();

		public SoundManager(IConfig config, IJobSystem jobSystem, IUpdateProvider updateProvider, IResourceManager resourceManager, IAudioResourceProvider audioResourceProvider, IResourcePackageManager packageManager, IMessageBus bus)
		{
			updateProvider.RegisterUpdate(Update);
			_config = config;
			_jobSystem = jobSystem;
			_resourceManager = resourceManager;
			_audioResourceProvider = audioResourceProvider;
			_packageManager = packageManager;

			// Volumes are linear factors defaulting to 0.8, which SetVolume converts to decibels.
			_config.RegisterSetting(new FloatConfigSetting("vol_master", 0.8f), SettingsCategory.Audio, 0);
			_config.RegisterSetting(new FloatConfigSetting("vol_music", 0.8f), SettingsCategory.Audio, 1);
			_config.RegisterSetting(new FloatConfigSetting("vol_speech", 0.8f), SettingsCategory.Audio, 2);
			_config.RegisterSetting(new FloatConfigSetting("vol_sfx", 0.8f), SettingsCategory.Audio, 3);


			// The speaker mode toggle exists only off PS4 and when the driver supports at least
			// 5.1; OnConfigChanged handles its absence as a null setting.
			if (Application.platform != RuntimePlatform.PS4 && UnityEngine.AudioSettings.driverCapabilities >= AudioSpeakerMode.Mode5point1)
			{
				_config.RegisterSetting(new BoolConfigSetting("audiomode", true), SettingsCategory.Audio, 10);
			}

			bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
			bus.Subscribe<GamePauseChangedMessage>(OnPauseChanged);
		}

		public GlobalAudioSettings AudioSettings => _audioSettings;
		public VisionAudioModule VisionModule => _visionModule;

		public bool IsInitialized
		{
			get;
			private set;
		}

		/// <summary>
		/// InitializeInternal reads the global audio settings from the package manager, so that
		/// manager must be initialized first.
		/// </summary>
		public bool MayInitialize => _packageManager.IsInitialized == true;

		public void Initialize()
		{
			// WaitOne blocks until the main-thread setup finishes, so IsInitialized is set only
			// once the modules exist; UpdateConfigVolume is queued after that because it returns
			// early while IsInitialized is false.
			_jobSystem.RunInMainThread(InitializeInternal).WaitOne();
			IsInitialized = true;
			_jobSystem.RunInMainThread(UpdateConfigVolume);
		}

		private void InitializeInternal()
		{
			_audioSettings = _packageManager.GetGlobalAsset<GlobalAudioSettings>("Settings");

			// Each module gets its own sub-block of the settings plus the whole settings object;
			// among them only the music module gets an explicit Initialize call here.
			_musicModule = new MusicModule(this, _resourceManager, _audioSettings.MusicModule, _audioSettings);
			_eventModule = new EventSoundAudioModule(this, _audioSettings.SfxModule, _audioSettings, _resourceManager, _audioResourceProvider, ServiceLocator.Instance.GetService<IMessageBus>());
			_stepModule = new StepSoundModule(this, _audioSettings.StepSoundModule, _audioSettings, _audioResourceProvider, ServiceLocator.Instance.GetService<IMessageBus>(), ServiceLocator.Instance.GetService<IEntityDatabase>());
			_speechModule = new SpeechModule(this, _audioSettings.SpeechModule, _audioSettings, _audioResourceProvider);
			_uiModule = new UISoundAudioModule(this, _audioSettings.UIModule, _audioSettings, _audioResourceProvider);
			_visionModule = new VisionAudioModule(this, _audioSettings.VisionModule, _audioSettings, _audioResourceProvider);
			_musicModule.Initialize();
		}

		public void BlockSfxPlayback(AudioPlaybackItem item)
		{
			_eventModule.AddBlock(item);
		}

		public void FadeSfx(float duration, bool enabled)
		{
			// Enabled moves the mixer to the default snapshot and disabled to the loading snapshot
			// over duration seconds; a missing snapshot makes the call do nothing.
			if (enabled && AudioSettings.DefaultSnapshot != null)
			{
				AudioSettings.DefaultSnapshot.TransitionTo(duration);
			}
			else if (!enabled && AudioSettings.LoadingSnaphot != null)
			{
				AudioSettings.LoadingSnaphot.TransitionTo(duration);
			}
		}

		private void OnPauseChanged(GamePauseChangedMessage msg)
		{
			// Only items each pool reports as active at the time of the message are paused or
			// resumed.
			foreach(var pool in _itemPools.Values)
			{
				foreach(var item in pool.ActiveItems())
				{
					if (msg.IsPaused)
						item.Pause();
					else
						item.UnPause();
				}
			}
		}

		public void RegisterAdditionalMasterMixer(AudioMixerGroup group)
		{
			Debug.Log("Registering additional group " + group.name);
			_additionalMasterGroups.Add(group);
		}

		public void UnregisterAdditionalMasterMixer(AudioMixerGroup group)
		{
			if(!_additionalMasterGroups.Contains(group))
			{
				return;
			}
			_additionalMasterGroups.Remove(group);
		}

		string GetSpeackerModeSettingsString(AudioSpeakerMode speakerMode)
		{
			return _speakerModes[speakerMode];
		}

		AudioSpeakerMode GetSpeakerModeFromSettingString(string speakerModeString)
		{
			// First throws when no entry has that display name.
			return _speakerModes.First(kv => kv.Value == speakerModeString).Key;
		}

		IEnumerable<string> GetPossibleSpeakerModeSettingsStrings(string key)
		{
			// Every enum value other than Raw needs an entry in _speakerModes, or the indexer
			// throws.
			foreach (AudioSpeakerMode mode in System.Enum.GetValues(typeof(AudioSpeakerMode)))
			{
				// ignore raw mode
				if (mode == AudioSpeakerMode.Raw)
					continue;

				yield return GetSpeackerModeSettingsString(mode);
			}
		}

		private void OnConfigChanged(ConfigChangedMessage obj)
		{

			UpdateConfigVolume();

			var audioModeSetting = _config.GetSetting<BoolConfigSetting>("audiomode");

			// Assigns only when the current mode differs, so config messages that leave this
			// setting unchanged do not reassign the speaker mode; true selects 5.1, false stereo.
			if(audioModeSetting !=null)
			{
				if (audioModeSetting.BoolValue && UnityEngine.AudioSettings.speakerMode != AudioSpeakerMode.Mode5point1)
					UnityEngine.AudioSettings.speakerMode = AudioSpeakerMode.Mode5point1;
				if (!audioModeSetting.BoolValue && UnityEngine.AudioSettings.speakerMode != AudioSpeakerMode.Stereo)
					UnityEngine.AudioSettings.speakerMode = AudioSpeakerMode.Stereo;
			}
		}

		private void UpdateConfigVolume()
		{
			if (!IsInitialized)
			{
				return;
			}

			var masterVolume = _config.GetSetting<FloatConfigSetting>("vol_master");
			var speechVolume = _config.GetSetting<FloatConfigSetting>("vol_speech");
			var musicVolume = _config.GetSetting<FloatConfigSetting>("vol_music");
			var sfxVolume = _config.GetSetting<FloatConfigSetting>("vol_sfx");

			SetVolume(PARAM_VOL_MASTER, masterVolume.FloatValue);
			SetVolume(PARAM_VOL_SPEECH, speechVolume.FloatValue);
			SetVolume(PARAM_VOL_MUSIC, musicVolume.FloatValue);
			SetVolume(PARAM_VOL_EFFECTS, sfxVolume.FloatValue);
		}

		/// <summary>
		/// Converts a linear factor to decibels as 20·log10(value), floored at -80: 1 gives 0 dB,
		/// 0.8 about -1.94 dB, 0.1 gives -20 dB, and 0 gives -Infinity from Log10, which Max raises
		/// to -80.
		/// </summary>
		private void SetVolume(string param, float value)
		{
			Debug.Log("setting volume: " + param + " -> " + value);
			var logValue = Mathf.Max(Mathf.Log10(value) * 20f, -80);
			// The same parameter is written to the master mixer and every registered additional
			// mixer so they stay at one level.
			AudioSettings.MasterGroup.audioMixer.SetFloat(param, logValue);
			foreach(var group in _additionalMasterGroups)
			{
				group.audioMixer.SetFloat(param, logValue);
			}
		}

		private IEnumerable<string> VolumeConfigProvider(string key)
		{
			// Option strings for a volume setting, with "Off" first and the default "80" fifth.
			return new string[] {
				"Off",
				"20",
				"40",
				"60",
				DEFAULT_VOLUME,
				"100"
			};
		}

		public void SetSceneMusic(MusicRequest musicRequest)
		{
			_musicModule.SetSceneMusic(musicRequest);
		}

		public void PlayMusic(int priority, string musicId, string mixerName, float fadeTime, bool loop)
		{
			_musicModule.PlayMusic(priority, musicId, mixerName, fadeTime, loop);
		}

		public void StopMusic(float fadeTime)
		{
			_musicModule.StopMusic(fadeTime);
		}

		public void EnqueueMusic(string musicId, string mixerName)
		{
			_musicModule.EnqueueMusic(musicId, mixerName);
		}

		public AudioPlaybackItem PlayUISound(UISoundType type, string prefabName = null, string mixerName = null)
		{
			return _uiModule.PlaySound(type, prefabName, mixerName);
		}

		public AudioPlaybackItem PlaySound(string audioId, string prefabName, string mixerName)
		{
			return _eventModule.PlaySound(audioId, prefabName, mixerName);
		}

		public void PlaySoundAtPosition(string audioId, string prefabName, string mixerName, Vector3 position)
		{
			_eventModule.PlaySoundAtPosition(audioId, prefabName, mixerName, position);
		}

		public SpeechPlacbackItem PlaySpeech(Transform target, ISpokenTextComponent speech)
		{
			return _speechModule.PlaySpeech(target, speech);
		}

		public SpeechPlacbackItem PlayCutsceneSpeech(string soundId)
		{
			return _speechModule.PlayCutsceneSpeech(soundId);
		}


		private void Update (float dtime) 
		{
			if(!IsInitialized)
			{
				return;
			}

			// Modules are ticked in a fixed order each frame; this is skipped before Initialize
			// completes, while the modules are still null.
			_musicModule.TimedUpdate(dtime);
			_speechModule.TimedUpdate(dtime);
			_uiModule.TimedUpdate(dtime);
			_eventModule.TimedUpdate(dtime);
		}

		public AudioPlaybackItem GetPlaybackItem(string prefabName)
		{
			// Returns an item from the pool for this prefab, creating the pool the first time the
			// name is seen.
			var pool = GetPoolForPrefab(prefabName);
			return pool.GetItem();
		}

		private AudioPlaybackItemPool GetPoolForPrefab(string prefabName)
		{
			AudioPlaybackItemPool pool = null;
			if (!_itemPools.ContainsKey(prefabName))
			{
				pool = new AudioPlaybackItemPool(this, prefabName);
				_itemPools[prefabName] = pool;
			}
			else
			{
				pool = _itemPools[prefabName];
			}
			return pool;
		}

		public GameObject InstantiateAudioSourcePrefab(string name, Transform parent)
		{
			// Picks the first non-null prefab whose name matches exactly; if none matches, prefab
			// is null and Object.Instantiate throws rather than returning null.
			var prefab = AudioSettings.AudioSourcePrefabs.FirstOrDefault(go => go != null && go.name == name);

			var clone = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, parent);
			return clone;
		}
	}
}
