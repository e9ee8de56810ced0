/*
 * Adds a callback-based music load, returning a bool, to the audio provider.
 */
using System;
using UnityEngine;

namespace GalsaNia.Audio
{
	public interface IResourceManager : IAudioResourceProvider
	{
		bool GetMusicAsync(string musicId, Action<AudioClip> callback);
	}
}
