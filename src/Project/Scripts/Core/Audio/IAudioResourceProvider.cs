/*
 * Declares lookup of audio collections and clips by name, plus a check for localized speech and a
 * callback-based load of it.
 */
using System;
using UnityEngine;

namespace GalsaNia.Audio
{
	public interface IAudioResourceProvider
	{
		AudioCollection GetCollection(string name);

		AudioClip GetClip(string name);

		bool HasLocalizedSpeech(string name);

		void GetLocalizedSpeechAsync(string name, Action<AudioClip> callback);
	}
}
