// Stand-in for the Unity engine: AudioSettings, the output's configuration; there is no device, so it is a plain stereo one.
namespace UnityEngine
{
    public enum AudioSpeakerMode
    {
        Raw = 0,
        Mono = 1,
        Stereo = 2,
        Quad = 3,
        Surround = 4,
        Mode5point1 = 5,
        Mode7point1 = 6,
        Prologic = 7
    }

    public static class AudioSettings
    {
        private static AudioSpeakerMode _speakerMode = AudioSpeakerMode.Stereo;
        private static AudioSpeakerMode _driverCapabilities = AudioSpeakerMode.Stereo;

        // The rate Unity's mixer runs at on a usual desktop device.
        public static int outputSampleRate
        {
            get { return 48000; }
        }

        // A test can stand for a device with more speakers.
        public static AudioSpeakerMode driverCapabilities
        {
            get { return _driverCapabilities; }
            internal set { _driverCapabilities = value; }
        }

        // Changing the speaker mode resets the audio system, which stops every sound that plays.
        public static AudioSpeakerMode speakerMode
        {
            get { return _speakerMode; }
            set
            {
                if (_speakerMode == value)
                {
                    return;
                }
                _speakerMode = value;
                foreach (AudioSource source in PlayerLoop.FindObjects(typeof(AudioSource), true))
                {
                    source.Stop();
                }
            }
        }

        internal static void Reset()
        {
            _speakerMode = AudioSpeakerMode.Stereo;
            _driverCapabilities = AudioSpeakerMode.Stereo;
        }
    }
}
