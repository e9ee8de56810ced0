/*
 * Plays named sounds through pooled playback items for game audio modules that derive from this
 * class. A sound id is first looked up as an audio collection and then as a single clip. The
 * chosen item is routed to a mixer group: a named extra group from the global settings if one
 * matches, otherwise the module's default group. When neither a collection nor a clip is found,
 * the item is released and null is returned, so callers must handle a null result.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Audio
{
    /// <summary>
    /// Base class for audio modules. Subclasses can override Initialize and TimedUpdate, which do
    /// nothing here.
    /// </summary>
    public abstract class AbstractAudioModule
    {
        private readonly AudioMixerGroup _mixer;
        private readonly IAudioResourceProvider _resourceProvider;
        private readonly GlobalAudioSettings _audioSettings;
        private readonly ISoundManager _soundManager;
        private readonly string _defaultAudioSourcePrefab;

        /// <summary>
        /// The default mixer group and the default prefab name both come from the module settings
        /// and are fixed for the module's lifetime.
        /// </summary>
        protected AbstractAudioModule(ISoundManager soundManager, AudioModuleAudioSettings settings, GlobalAudioSettings audioSettings, IAudioResourceProvider resourceProvider)
        {
            _soundManager = soundManager;
            _mixer = settings.DefaultMixerGroup;
            _audioSettings = audioSettings;
            _defaultAudioSourcePrefab = settings.DefaultAudioPrefabName;
            _resourceProvider = resourceProvider;
        }

        protected AudioMixerGroup Mixer
        {
            get { return _mixer; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void TimedUpdate(float dt)
        {
        }

        /// <summary>
        /// Fetches the item and routes it before looking up the sound, so the item has to be
        /// released again if the lookup fails.
        /// </summary>
        public AudioPlaybackItem PlaySound(string soundId, string prefabName, string mixerName)
        {
            AudioMixerGroup channel = GetChannel(mixerName);
            AudioPlaybackItem item = GetItem(prefabName, channel);
            AudioCollection collection = GetAudioCollection(soundId);
            // A collection is used only when it is both non-null and valid; otherwise the same id
            // is tried as a single clip.
            if (collection != null && collection.IsValid)
            {
                item.Activate(collection);
            }
            else
            {
                AudioClip clip = GetAudioClip(soundId);
                if (clip != null)
                {
                    item.Activate(clip);
                }
                else
                {
                    Debug.LogWarning("Audio Clip or Collection with name '" + soundId + "' not found");
                    // Hands the unused item back before returning null.
                    item.Release();
                    return null;
                }
            }
            return item;
        }

        /// <summary>
        /// Works like PlaySound but activates at a world position, and it uses any non-null
        /// collection without checking IsValid.
        /// </summary>
        public AudioPlaybackItem PlaySoundAtPosition(string soundId, string prefabName, string mixerName, Vector3 position)
        {
            AudioMixerGroup channel = GetChannel(mixerName);
            AudioPlaybackItem item = GetItem(prefabName, channel);
            AudioCollection collection = GetAudioCollection(soundId);
            if (collection != null)
            {
                item.Activate(collection, position);
            }
            else
            {
                AudioClip clip = GetAudioClip(soundId);
                if (clip != null)
                {
                    item.Activate(clip, position);
                }
                else
                {
                    Debug.LogWarning("Audio Clip or Collection with name '" + soundId + "' not found");
                    item.Release();
                    return null;
                }
            }
            return item;
        }

        /// <summary>
        /// An empty or null prefab name falls back to the module's default prefab, and a null
        /// channel falls back to the module's default mixer.
        /// </summary>
        protected AudioPlaybackItem GetItem(string prefabName, AudioMixerGroup channel = null)
        {
            if (string.IsNullOrEmpty(prefabName))
            {
                prefabName = _defaultAudioSourcePrefab;
            }
            AudioPlaybackItem item = _soundManager.GetPlaybackItem(prefabName);
            item.Source.outputAudioMixerGroup = (channel == null) ? _mixer : channel;
            return item;
        }

        protected AudioCollection GetAudioCollection(string name)
        {
            return _resourceProvider.GetCollection(name);
        }

        protected AudioClip GetAudioClip(string name)
        {
            return _resourceProvider.GetClip(name);
        }

        /// <summary>
        /// Returns the default mixer for an empty name. For "Music", it searches the additional
        /// groups by exact name, and a missing match also ends on the default mixer.
        /// </summary>
        public AudioMixerGroup GetChannel(string mixerName)
        {
            AudioMixerGroup channel = Mixer;
            if (!string.IsNullOrEmpty(mixerName))
            {
                if (_audioSettings.AdditionalMixerGroups.Length > 0)
                {
                    channel = _audioSettings.AdditionalMixerGroups.FirstOrDefault(amg => amg.name == mixerName);
                }

                // FirstOrDefault yields null when no group matches, so this restores the default.
                if (channel == null)
                {
                    channel = Mixer;
                }
            }
            return channel;
        }
    }
}
