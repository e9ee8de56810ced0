// Stand-in for the Unity engine: AudioMixer, which keeps the values of its exposed parameters and its current snapshot.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        internal AudioMixer(string name)
        {
            this.name = name;
        }

        internal AudioMixerSnapshot CurrentSnapshot { get; set; }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }
}
