/*
 * Picks a weighted random clip from a list of entries and applies optional random volume, pitch
 * and fixed 3D settings to an AudioSource. GetClip can return null, on a silence roll or when no
 * entry has a usable clip. It also remembers the clip it last returned so the next pick avoids
 * repeating it. ApplySettings is independent of GetClip and sets only the source properties whose
 * group is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Audio
{
    public class AudioCollection : ScriptableObject
    {
        public List<AudioCollectionEntry> entries = new List<AudioCollectionEntry>();
        public MinMaxEnabled RandomSilence;
        public MinMaxEnabled RandomVolume;
        public MinMaxEnabled RandomPitch;
        public SettingsOverride CustomSettings;
        /// <summary>
        /// Clip returned by the previous GetClip call; it is left out of the next weighted pick and
        /// cleared whenever a call returns null.
        /// </summary>
        private AudioClip _lastClip = null;

        public AudioClip GetClip()
        {
            // Only Max is read here, as the chance of silence: Max 0.25 gives silence on about a
            // quarter of calls, and Min is ignored.
            if (RandomSilence.Enabled && Random.Range(0.0f, 1.0f) < RandomSilence.Max)
            {
                _lastClip = null;
                return null;
            }
            // A single entry skips weighting and the repeat rule and leaves _lastClip unchanged.
            if (entries.Count == 1)
            {
                return entries[0].clip;
            }
            float rand = 0;
            foreach (AudioCollectionEntry entry in entries)
            {
                if (entry.clip == null) continue;
                if (entry.clip == _lastClip) continue;

                rand += entry.chance;
            }
            // If the last clip held all the remaining weight, drop the repeat rule and total every
            // non-null entry again, so the same clip can come back.
            if (rand == 0 && _lastClip != null)
            {
                _lastClip = null;
                foreach (AudioCollectionEntry entry in entries)
                {
                    if (entry.clip == null) continue;
                    rand += entry.chance;
                }
            }
            rand = Random.Range(0.0f, rand);
            // no clip found
            if (rand == 0)
            {
                _lastClip = null;
                return null;
            }
            // Walk the same entries in order, subtracting weights until the roll reaches zero;
            // with weights 0.5 and 1.0 and a roll of 0.7, 0.7-0.5 leaves 0.2 and 0.2-1.0 goes
            // negative, so the second entry is picked.
            foreach (AudioCollectionEntry entry in entries)
            {
                if (entry.clip == null) continue;
                if (entry.clip == _lastClip) continue;
                rand -= entry.chance;
                if (rand <= 0)
                {                    
                    _lastClip = entry.clip;
                    return entry.clip;
                }
            }
            
            _lastClip = null;
            return null;
        }

        public void ApplySettings(AudioSource source)
        {
            if (RandomVolume.Enabled)
            {
                source.volume = RandomVolume.GetRandomValue();
            }
            if (RandomPitch.Enabled)
            {
                source.pitch = RandomPitch.GetRandomValue();
            }
            if (CustomSettings.Enabled)
            {
                source.rolloffMode = CustomSettings.RolloffMode;
                source.minDistance = CustomSettings.MinDistance;
                source.maxDistance = CustomSettings.MaxDistance;
                source.dopplerLevel = CustomSettings.DopplerLevel;
                source.spatialBlend = CustomSettings.SpatialBlend;
            }
        }

        public bool IsValid
        {
            get { return entries.Any(e => e.clip != null); }
        }
    }

    [System.Serializable]
    public class AudioCollectionEntry
    {
        public AudioClip clip;
        /// <summary>
        /// Relative weight rather than a probability: each entry is drawn in proportion to its
        /// share of the summed chances.
        /// </summary>
        public float chance = 0.5f;
    }

    [System.Serializable]
    public class SettingsOverride
    {
        public bool Enabled;
        public AudioRolloffMode RolloffMode;
        public float MinDistance;
        public float MaxDistance = 500;
        public float DopplerLevel = 1;
        public float SpatialBlend = 0.5f;
    }

        [System.Serializable]
    public class MinMaxEnabled
    {
        public bool Enabled;
        public float Min;
        public float Max;

        /// <summary>
        /// Float Random.Range, so both Min and Max can be returned.
        /// </summary>
        internal float GetRandomValue()
        {
            return Random.Range(Min, Max);
        }
    }
}
