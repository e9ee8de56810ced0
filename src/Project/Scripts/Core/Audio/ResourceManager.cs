/*
 * Resolves audio assets from three sources: clips and collections inside loaded resource packages,
 * music loaded asynchronously from Resources, and localized speech from a per-language
 * AssetBundle. Async music loads are kept as request objects and polled by the per-frame Update
 * registered in the constructor. The speech bundle is replaced whenever a config change message
 * carries a new lang_speech value, so speech is only available after the first such message.
 * Speech loads run as coroutine jobs that read from whichever bundle is current when they execute.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using UnityEngine;

namespace GalsaNia.Audio
{
	[InstantiateOnLoad]
	public class ResourceManager : IResourceManager, IAudioResourceProvider
	{
		/// <summary>
		/// Pending async loads; a request stays here until its own Update returns true during this
		/// class's Update.
		/// </summary>
		private readonly HashSet<LoadRequest> _requests = new HashSet<LoadRequest>();

		private readonly Queue<Object> _unloads = new Queue<Object>();

		private IResourcePackageManager _packageManager;
		private IJobSystem _jobs;
		private IConfig _config;
		private string _speechLang;
		private AssetBundle _speechBundle;

		public ResourceManager(IUpdateProvider updateProvider, IResourcePackageManager packageManager, IJobSystem jobs, IMessageBus bus, IConfig config)
		{
			updateProvider.RegisterUpdate(Update);
			_packageManager = packageManager;
			_jobs = jobs;
			_config = config;

			bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
		}

		private void OnConfigChanged(ConfigChangedMessage msg)
		{
			var setting = _config.GetSetting<BaseConfigSetting>("lang_speech");
			// _speechLang starts null, so the first config message loads a bundle and later
			// messages reload only when the language changes; Unload(true) also destroys assets
			// already loaded from the old bundle.
			if (_speechLang != setting.Value)
			{
				if (_speechBundle != null)
					_speechBundle.Unload(true);

				_speechLang = setting.Value;
				var speechPath = Path.Combine(PathUtil.GetLangPath(_speechLang), "speech.data");
				Debug.Log("loading speech [" + _speechLang + "]: " + speechPath);
				// Either a file or a directory at the path is accepted; otherwise speech is
				// disabled by leaving the bundle null.
				if (File.Exists(speechPath) || Directory.Exists(speechPath))
					_speechBundle = AssetBundle.LoadFromFile(speechPath);
				else
				{
					Debug.LogError("Speech AssetBundle was not found!");
					_speechBundle = null;
				}
			}
		}

		public bool GetMusicAsync(string musicId, System.Action<AudioClip> callback)
		{
			var request = Resources.LoadAsync<AudioClip>("audio/music/" + musicId);
			if (request != null)
			{
				_requests.Add(new AsyncResourceLoadRequest<AudioClip>(request, callback));
				return true;
			}
			return false;
		}

		private void Update(float dtime)
		{
			_requests.RemoveWhere((req) => req.Update());
		}

		public AudioCollection GetCollection(string name)
		{
			// Ids take the form package@asset: "sfx@door" gives package "sfx" and asset "door",
			// while "door" or "a@b@c" splits into 1 or 3 parts and is rejected.
			var parts = name.Split('@');
			if (parts.Length == 2)
			{
				var packageName = parts[0];
				if (_packageManager.IsPackageLoaded(packageName))
				{
					return _packageManager.GetAsset<AudioCollection>(packageName, parts[1]);
				}
				else
				{
					Debug.LogWarning("package " + packageName + " was not loaded, unable to play collection " + parts[1]);
					return null;
				}
			}
			else
			{
				Debug.LogWarning("invalid collection id '" + name + "'");
				return null;
			}
		}

		public AudioClip GetClip(string name)
		{
			var parts = name.Split('@');
			if (parts.Length == 2)
			{
				var packageName = parts[0];
				if (_packageManager.IsPackageLoaded(packageName))
				{
					return _packageManager.GetAsset<AudioClip>(packageName, parts[1]);
				}
				else
				{
					Debug.LogWarning("package " + packageName + " was not loaded, unable to play clip " + parts[1]);
					return null;
				}
			}
			else
			{
				Debug.LogWarning("invalid clip id '" + name + "'");
				return null;
			}
		}

		public bool HasLocalizedSpeech(string name)
		{
			return _speechBundle != null && _speechBundle.Contains(name);
		}

		public void GetLocalizedSpeechAsync(string name, System.Action<AudioClip> callback)
		{
			var job = _jobs.CreateJob<CoroutineJob>("load_speech " + name);

			job.Operation = LoadAudioClipAsync(name, callback);
		}

		/// <summary>
		/// Expects a non-null _speechBundle, so callers check HasLocalizedSpeech first; the
		/// callback receives null if the asset is not an AudioClip.
		/// </summary>
		IEnumerator LoadAudioClipAsync(string name, System.Action<AudioClip> callback)
		{
			var request = _speechBundle.LoadAssetAsync<AudioClip>(name);
			while(!request.isDone)
			{
				yield return null;
			}
			callback.Invoke(request.asset as AudioClip);
		}
	}
}
