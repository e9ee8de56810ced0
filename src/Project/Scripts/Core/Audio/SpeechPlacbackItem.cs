/*
 * Wraps a claimed audio playback item for one speech line, keeping it positioned on an optional
 * target and releasing it once the line finishes or is cancelled. The owner sets the clip after
 * construction and calls TimedUpdate each tick; after release, Source returns null and IsDone
 * stays true.
 */
using UnityEngine;

namespace GalsaNia.Audio
{
    public class SpeechPlacbackItem
    {
        private Transform _target;
        private AudioPlaybackItem _playback;
        private AudioClip _clip;
        private bool _cancel;

        public SpeechPlacbackItem(Transform target, AudioPlaybackItem playback)
        {
            _target = target;
            _playback = playback;
            // The item is claimed for the lifetime of this wrapper and released only from
            // TimedUpdate.
            playback.Claim();
        }

        public bool IsDone
        {
            get
            {
                if (_playback == null)
                {
                    return true;
                }
                if (_cancel)
                {
                    return true;
                }
                // Before a clip is set IsDummyPlayback is false, so the line counts as pending;
                // SetClip(null, true) instead makes it done at once.
                if (_clip == null)
                {
                    return IsDummyPlayback;
                }
                return _playback.Done;
            }
        }

        public bool IsDummyPlayback
        {
            get;
            private set;
        }

        public AudioSource Source
        {
            get
            {
                if (_playback == null)
                {
                    return null;
                }
                return _playback.Source;
            }
        }

        public AudioClip Clip => _clip;

        public AudioPlaybackItem AudioPlaybackItem => _playback;

        public void SetSyncronizer(System.Func<float> syncronizer)
        {
            _playback.SetSyncronizer(syncronizer);
        }

        public bool SetClip(AudioClip clip, bool isDummyPlayback = false)
        {
            // A cancelled line never reactivates playback; the false return tells the caller the
            // clip was not used.
            if (_cancel)
            {
                return false;
            }

            IsDummyPlayback = isDummyPlayback;
            _clip = clip;
            _playback.Activate(clip);

            // A dummy playback keeps the source running silently in a loop.
            if (isDummyPlayback)
            {
                _playback.Source.loop = true;
                _playback.Source.volume = 0;
            }

            return true;
        }

        public void Cancel()
        {
            _cancel = true;

            if (_playback != null)
            {
                _playback.Deactivate();
            }
        }

        internal void TimedUpdate(float dt)
        {
            if (_target != null)
            {
                _playback.transform.position = _target.transform.position;
            }
            // Release happens once: clearing _playback makes IsDone true from then on.
            if (IsDone)
            {
                _playback.Release();
                _playback = null;
            }
        }
    }
}
