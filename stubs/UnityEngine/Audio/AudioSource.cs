// Stand-in for the Unity engine: AudioSource, which plays its clip for the clip's length over its pitch in game time, and outputs no sound to a device.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioSource : Behaviour
    {
        // Play(ulong) counts its delay in samples at 44.1 kHz, whatever the clip's rate.
        private const float DelaySampleRate = 44100f;

        private AudioClip _clip;
        private float _volume = 1f;
        private float _pitch = 1f;
        private float _spatialBlend;

        // What the source holds while it plays; readonly, so that Instantiate gives a copy a fresh one, as Unity does.
        private readonly Playback _playback = new Playback();

        private class Playback
        {
            public bool Playing;
            public bool Paused;
            public float Time;
            public float Delay;
            public int StartFrame = -1;
            public int LastUpdateFrame = -1;
        }

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (_clip != value)
                {
                    Stop();
                }
                _clip = value;
            }
        }

        public bool isPlaying
        {
            get { return _playback.Playing && !_playback.Paused && isActiveAndEnabled; }
        }

        public float time
        {
            get { return _playback.Time; }
            set { _playback.Time = _clip == null ? 0f : Mathf.Clamp(value, 0f, _clip.length); }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>
        /// Spatial blend, rolloff, the distances and the doppler level are only stored in this stub
        /// and change nothing, since no sound is heard; Unity uses them to attenuate and shift what
        /// the listener hears.
        /// </summary>
        public float spatialBlend
        {
            get { return _spatialBlend; }
            set { _spatialBlend = Mathf.Clamp01(value); }
        }

        public AudioRolloffMode rolloffMode { get; set; }

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public float dopplerLevel { get; set; } = 1f;

        /// <summary>
        /// The group is only kept here and does not route the source through a mixer as it does in
        /// Unity.
        /// </summary>
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            StartPlaying(0f);
        }

        public void Play(ulong delay)
        {
            StartPlaying(delay / DelaySampleRate);
        }

        public void Stop()
        {
            _playback.Playing = false;
            _playback.Paused = false;
            _playback.Time = 0f;
            _playback.Delay = 0f;
        }

        public void Pause()
        {
            if (_playback.Playing)
            {
                _playback.Paused = true;
            }
        }

        public void UnPause()
        {
            _playback.Paused = false;
        }

        // What the source sends to the mixer: the clip's samples up to where it plays, by its volume; silence while it doesn't play.
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || _clip == null || _playback.Delay > 0f)
            {
                return;
            }
            var end = (int)(_playback.Time * _clip.frequency);
            for (var i = 0; i < samples.Length; i++)
            {
                samples[i] = _clip.GetSample(end - samples.Length + i, channel) * _volume;
            }
        }

        internal override void EngineUpdate()
        {
            var playback = _playback;
            var frame = Time.frameCount;
            if (playback.LastUpdateFrame != frame - 1)
            {
                // The source has been enabled since its last frame: disabling stopped what played before, and playOnAwake starts the clip.
                if (playback.Playing && playback.StartFrame <= playback.LastUpdateFrame)
                {
                    Stop();
                }
                if (playOnAwake && !playback.Playing && _clip != null)
                {
                    Play();
                }
            }
            playback.LastUpdateFrame = frame;
            if (!playback.Playing || playback.Paused || playback.StartFrame == frame)
            {
                return;
            }
            Advance(Time.unscaledDeltaTime);
        }

        private void StartPlaying(float delay)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (_clip == null)
            {
                return;
            }
            if (_playback.Playing)
            {
                _playback.Time = 0f;
            }
            _playback.Playing = true;
            _playback.Paused = false;
            _playback.Delay = delay;
            _playback.StartFrame = Time.frameCount;
        }

        private void Advance(float deltaTime)
        {
            var playback = _playback;
            if (playback.Delay > 0f)
            {
                var waited = Math.Min(playback.Delay, deltaTime);
                playback.Delay -= waited;
                deltaTime -= waited;
                if (deltaTime <= 0f)
                {
                    return;
                }
            }
            var length = _clip == null ? 0f : _clip.length;
            playback.Time += deltaTime * _pitch;
            if (playback.Time >= length || playback.Time < 0f)
            {
                if (loop && length > 0f)
                {
                    playback.Time = Mathf.Repeat(playback.Time, length);
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
