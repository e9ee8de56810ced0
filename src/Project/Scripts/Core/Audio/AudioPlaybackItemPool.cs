/*
 * Hands out AudioPlaybackItem components, reusing released ones from a queue and instantiating the
 * audio prefab under a persistent parent only when the queue is empty. The settings of the first
 * created AudioSource are recorded and written onto every new and every released source, so a
 * reused source starts from the prefab's values. Items are listed as active from GetItem until
 * Release.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GalsaNia.Audio
{
	public class AudioPlaybackItemPool
	{
		private List<AudioPlaybackItem> _activeItems = new List<AudioPlaybackItem>();
		private GameObject _parent;
		private Queue<AudioPlaybackItem> _pool;
		private ISoundManager _soundManager;
		private string _prefabName;

		private bool _defaultsStored;
		private float _defaultVolume;
		private float _defaultPitch;
		private bool _defaultLoop;
		private AudioRolloffMode _defaultRolloffMode;
		private float _defaultMinDistance;
		private float _defaultMaxDistance;
		private float _defaultDopplerLevel;
		private float _defaultSpatialBlend;

		public AudioPlaybackItemPool(ISoundManager soundManager, string audioPrefabName)
		{
			_soundManager = soundManager;
			_prefabName = audioPrefabName;
			_parent = new GameObject(audioPrefabName + "_pool");
			_parent.transform.position = Vector3.zero;
			_parent.transform.rotation = Quaternion.identity;
			// The parent survives scene loads, so pooled sources and any sound still playing
			// persist across scenes.
			GameObject.DontDestroyOnLoad(_parent);
			_pool = new Queue<AudioPlaybackItem>();
		}

		public IEnumerable<AudioPlaybackItem> ActiveItems()
		{
			return _activeItems;
		} 

		public AudioPlaybackItem GetItem()
		{
			AudioPlaybackItem ret = null;
			if (_pool.Count > 0)
			{
				ret = _pool.Dequeue();
			}
			else
			{
				var srcGo = _soundManager.InstantiateAudioSourcePrefab(_prefabName, _parent.transform);
				srcGo.transform.localPosition = Vector3.zero;
				ret = srcGo.AddComponent<AudioPlaybackItem>();
				// Defaults are captured once, from the first created prefab's AudioSource, and
				// kept for the pool's lifetime.
				if (!_defaultsStored)
				{
					StoreDefaults(srcGo.GetComponent<AudioSource>());
				}
				ret.Initialize(this);
				// This runs after Initialize, so the prefab defaults replace the fixed values that
				// Reset wrote.
				ApplyDefaultSettings(ret.Source);
			}

			_activeItems.Add(ret);
			ret.CanBePaused = true;

			return ret;
		}

		private void StoreDefaults(AudioSource source)
		{
			if (source == null) { Debug.LogError("AudioPrefab had no AudioSource attached!"); return; }
			_defaultsStored = true;
			_defaultVolume = source.volume;
			_defaultPitch = source.pitch;
			_defaultLoop = source.loop;
			_defaultRolloffMode = source.rolloffMode;
			_defaultMinDistance = source.minDistance;
			_defaultMaxDistance = source.maxDistance;
			_defaultDopplerLevel = source.dopplerLevel;
			_defaultSpatialBlend = source.spatialBlend;
		}

		/// <summary>
		/// Reached through AudioPlaybackItem.Release, which has already reset the item before it
		/// goes back into the queue.
		/// </summary>
		public void Release(AudioPlaybackItem item)
		{
			ApplyDefaultSettings(item.Source);
			_activeItems.Remove(item);
			_pool.Enqueue(item);
		}

		private void ApplyDefaultSettings(AudioSource source)
		{
			source.volume = _defaultVolume;
			source.pitch = _defaultPitch;
			source.loop = _defaultLoop;
			source.rolloffMode = _defaultRolloffMode;
			source.minDistance = _defaultMinDistance;
			source.maxDistance = _defaultMaxDistance;
			source.dopplerLevel = _defaultDopplerLevel;
			source.spatialBlend = _defaultSpatialBlend;
		}
	}
}
