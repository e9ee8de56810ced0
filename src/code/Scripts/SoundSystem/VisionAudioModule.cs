/*
 * Drives the audio for a vision mode. On activation two looping sounds are started silent and
 * claimed. Their volumes then follow the slowdown and timeout values passed in on each update, and
 * deactivation stops and releases them. One-shot enter and exit sounds play when the slowdown
 * value crosses 0.3, and a beacon sound plays at a given transform's position.
 */
using System;
using UnityEngine;

namespace GalsaNia.Audio
{
    [Serializable]
    public class VisionAudioModuleSettings : AudioModuleAudioSettings
    {
        public string VisionEnter;
        public string VisionExit;
        public string VisionLoop;
        public string TimeoutLoop;
        public string BeaconSfx;
    }

    public class VisionAudioModule : AbstractAudioModule
    {
        private VisionAudioModuleSettings _settings;
        private AudioPlaybackItem _slowdownItem;
        private AudioPlaybackItem _timeoutItem;

        private float _lastSlowdown = 0f;

        public VisionAudioModule(ISoundManager soundManager, VisionAudioModuleSettings settings, GlobalAudioSettings audioSettings, IAudioResourceProvider resourceProvider) :
            base(soundManager, settings, audioSettings, resourceProvider)
        {
            _settings = settings;
        }

        public void VisionActivated()
        {
            _slowdownItem = PlaySound(_settings.VisionLoop, "", "");
            if (_slowdownItem != null)
            {
                _slowdownItem.Claim();
                _slowdownItem.Source.volume = 0;
                _slowdownItem.Source.loop = true;
            }

            _timeoutItem = PlaySound(_settings.TimeoutLoop, "", "");
            if (_timeoutItem != null)
            {
                _timeoutItem.Claim();
                _timeoutItem.Source.volume = 0f;
                _timeoutItem.Source.loop = true;
            }

            _lastSlowdown = 0f;
        }

        public void BeaconActivated(Transform position)
        {
            PlaySoundAtPosition(_settings.BeaconSfx, "", "", position.position);
        }

        public void UpdateSlowdown(float value)
        {
            // Enter plays when the value rises from below 0.3 to at least 0.3, and exit plays when
            // it falls from above 0.3 to at most 0.3. So 0.2 to 0.5 plays enter, and 0.5 to 0.3
            // plays exit.
            if (_lastSlowdown < 0.3f && value >= 0.3f)
            {
                PlaySound(_settings.VisionEnter, "", "");
            }

            if (_lastSlowdown > 0.3f && value <= 0.3f)
            {
                PlaySound(_settings.VisionExit, "", "");
            }

            _lastSlowdown = value;

            // Volume is 0 up to 0.3 and rises linearly to 1 at 1.0, so 0.65 gives 0.5.
            if (_slowdownItem != null)
                _slowdownItem.Source.volume = Mathf.InverseLerp(0.3f, 1.0f, value);
        }

        public void UpdateTimeout(float value)
        {
            // Maps 0.35..0.9 onto volume 0..1, so 0.625 gives 0.5.
            if (_timeoutItem != null)
                _timeoutItem.Source.volume = Mathf.InverseLerp(0.35f, 0.9f, value);
        }

        public void VisionDeactivated()
        {
            // Items are released and set to null so that later updates leave them alone.
            if (_slowdownItem != null)
            {
                _slowdownItem.Deactivate();
                _slowdownItem.Release();
                _slowdownItem = null;
            }

            if (_timeoutItem != null)
            {
                _timeoutItem.Deactivate();
                _timeoutItem.Release();
                _timeoutItem = null;
            }
        }
    }


    
}
