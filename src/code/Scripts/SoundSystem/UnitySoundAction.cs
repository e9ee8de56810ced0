/*
 * Sequence action that starts a sound effect through the sound manager and marks itself done at
 * once, so the sequence goes on without waiting for the sound. When sequence syncing is on, the
 * playback is tied to the running sequence time and logged with clip details. CurrentTime reads
 * and writes the audio source's play position.
 */
using GalsaNia.GameCoreLib;
using GalsaNia.Audio;
using UnityEngine;

namespace GalsaNia.Audio
{
    public class UnitySoundAction : GalsaNia.GameCoreLib.Sequence.Actions.SoundAction
    {
        private AudioPlaybackItem _playbackItem;

        float _offset;

        protected override void Start()
        {
            if (UseSyncronizeOffset)
            {
                _offset = this.currentPlayback.Time;
            }
            else
            {
                _offset = 0.0f; 
            }

            _playbackItem = ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(SoundId, PresetName, MixerName);
            
            if (SyncronizeSequenceTime && _playbackItem != null)
            {
                var offset = this.UseSyncronizeOffset ? currentPlayback.Time : 0.0f;
				var playback = currentPlayback;

                // The callback reports sequence time minus the start offset, and -1 once the
                // sequence playback is done. For example, with the offset on and the sound started
                // at 2.0 s, a sequence time of 3.5 gives 1.5.
                _playbackItem.SetSyncronizer(() =>
                {
					return (!playback.Done) ? (playback.Time - offset) : -1;
                });

                ServiceLocator.Instance.GetService<ISoundManager>().BlockSfxPlayback(_playbackItem);

                UnityEngine.Debug.Log("Synconized Sound " + SoundId + " started! " +
                                      "Status: " + _playbackItem.Source.clip.loadState +
                                      " length: " + _playbackItem.Source.clip.length +
                                      " samples: " + _playbackItem.Source.clip.samples + 
                                      " frequency: " + _playbackItem.Source.clip.frequency + 
                                      " outputSampleRate: " + UnityEngine.AudioSettings.outputSampleRate + 
                                      " sourceTime: " + _playbackItem.Source.time);
            }
            else
            {
                UnityEngine.Debug.Log("Sound '" + SoundId + "' was not found!");
            }

            Done = true;
        }

        public float CurrentTime
        {
            // Reads 0 and ignores writes when no sound was started.
            get { return _playbackItem == null ? 0 : _playbackItem.Source.time; }
            set
            {
                if (_playbackItem != null)
                {
                    _playbackItem.Source.time = value;
                }
            }
        }
    }
}
