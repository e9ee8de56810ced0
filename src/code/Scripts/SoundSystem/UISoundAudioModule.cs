/*
 * Plays UI sounds by looking up a configured sound id for each UISoundType, and limits how often
 * Select sounds play. The serializable settings hold the type-to-id list and the minimum gap.
 * TimedUpdate advances the gap timer with unscaled time, so the timer keeps running while the time
 * scale is 0.
 */
using System;
using System.Linq;
using GalsaNia.Audio;
using UnityEngine;

namespace GalsaNia.Audio
{
    using System.Collections.Generic;

    [Serializable]
    public class UISoundMapping
    {
        public UISoundType Type;
        public string SoundId;
    }

    [Serializable]
    public class UIAudioModuleAudioSettings : AudioModuleAudioSettings
    {
        public float MinTimeBetweenSelectSounds = 0.4f;
        public List<UISoundMapping> SoundMapping = new List<UISoundMapping>();
    }
}

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem
{
    public class UISoundAudioModule : AbstractAudioModule
    {
        private UIAudioModuleAudioSettings _settings;

        private float _timeSinceLastSelectSound;

        public UISoundAudioModule(ISoundManager soundManager, UIAudioModuleAudioSettings settings, GlobalAudioSettings globalSettings, IAudioResourceProvider resourceProvider) :
            base(soundManager, settings, globalSettings, resourceProvider)
        {
            _settings = settings;
        }

        internal AudioPlaybackItem PlaySound(UISoundType type, string prefabName, string mixerName)
        {
            if (type == UISoundType.Select)
            {
                // A Select within MinTimeBetweenSelectSounds of the previous one is dropped. The
                // timer starts at 0, so a Select is also dropped until that gap has passed after
                // construction.
                if (_timeSinceLastSelectSound >= 0 && _timeSinceLastSelectSound <= _settings.MinTimeBetweenSelectSounds)
                {
                    return null;
                }

                _timeSinceLastSelectSound = 0f;
            }

            // The first mapping with a matching type wins, and later duplicates are ignored.
            var soundMapping = _settings.SoundMapping.FirstOrDefault(element => element.Type == type);
            if (soundMapping == null)
            {
                Debug.LogWarning("No UISoundMapping defined for UISoundType " + type);
                return null;
            }

            var playbackItem = PlaySound(soundMapping.SoundId, prefabName, mixerName);

            if (playbackItem != null)
            {
                // UI playback is marked as not pausable.
                playbackItem.CanBePaused = false;
            }

            return playbackItem;
        }


        public override void TimedUpdate(float dt)
        {
            base.TimedUpdate(dt);

            _timeSinceLastSelectSound += Time.unscaledDeltaTime;
        }
    }
}
