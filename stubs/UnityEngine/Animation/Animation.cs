// Stand-in for the Unity engine: Animation, the legacy component, which plays its clip for the clip's length in game time.
namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class Animation : Behaviour
    {
        private bool _playing;
        private float _time;

        public AnimationClip clip { get; set; }

        public bool Play(string animation, PlayMode mode)
        {
            // Only the component's default clip can play here, and the play mode is ignored; Unity
            // also finds clips added under other state names.
            if (clip == null || clip.name != animation)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
                return false;
            }
            _playing = true;
            _time = 0f;
            return true;
        }

        public void Stop(string name)
        {
            if (clip != null && clip.name == name)
            {
                _playing = false;
                _time = 0f;
            }
        }

        internal override void EngineUpdate()
        {
            if (!_playing || clip == null)
            {
                return;
            }
            _time += Time.deltaTime;
            var wrapMode = clip.wrapMode;
            var endless = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
            if (!endless && _time >= clip.length)
            {
                _playing = false;
                _time = 0f;
            }
        }
    }
}
