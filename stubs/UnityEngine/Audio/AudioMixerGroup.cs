// Stand-in for the Unity engine: AudioMixerGroup, a named group of a mixer that sources send to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }
}
