// Stand-in for the Unity engine: AudioMixerSnapshot, a named state of a mixer that it can be made to move to.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.CurrentSnapshot = this;
        }
    }
}
