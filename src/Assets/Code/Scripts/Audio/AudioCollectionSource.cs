/*
 * Keeps an AudioSource playing clips drawn from an AudioCollection one after another, optionally
 * with random silent breaks between them. Playback is driven from FixedUpdate, and the source
 * counts as finished shortly before its clip's real end.
 */
using UnityEngine;

namespace GalsaNia.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioCollectionSource : MonoBehaviour
    {
        private AudioSource _source;
        private float _waitTime = 0;
        public AudioCollection collection;
        public MinMaxEnabled randomBreak;

        public void Awake()
        {
            // Without a collection the component disables itself, so FixedUpdate never runs with a
            // missing collection.
            if (collection == null)
            {
                Debug.LogWarning("No AudioCollection assigned.", this);
                enabled = false;
                return;
            }
            _source = GetComponent<AudioSource>();
            _source.loop = false;
            if (randomBreak.Enabled)
            {
                // A wait is drawn here, so with breaks enabled the first clip starts only after
                // one break.
                _waitTime = randomBreak.GetRandomValue();
            }
        }

        public void FixedUpdate()
        {
            if (randomBreak.Enabled)
            {
                if (!IsSourcePlaying())
                {
                    if (_waitTime > 0)
                    {
                        _waitTime -= Time.fixedDeltaTime;
                        // The source stays disabled for the whole break and is re-enabled just
                        // before the next clip.
                        if (_source.enabled) _source.enabled = false;
                    }
                    else
                    {
                        if (!_source.enabled)
                            _source.enabled = true;
                        _waitTime = randomBreak.GetRandomValue();
                        SetNewClip();
                    }
                }
            }
            else
            {
                // With breaks off, a disabled source is left alone rather than restarted.
                if (!_source.enabled) return;
                if (!IsSourcePlaying())
                {
                    SetNewClip();
                }
            }
        }

        private bool IsSourcePlaying()
        {
            // Ends two fixed steps early: with a fixedDeltaTime of 0.02 and a 3 s clip, this
            // returns false from time 2.96. The isPlaying check comes first, so a source with no
            // clip yet is not read.
            return _source.isPlaying && _source.time < _source.clip.length - Time.fixedDeltaTime*2;
        }

        private void SetNewClip()
        {
            _source.clip = collection.GetClip();
            collection.ApplySettings(_source);
            _source.Play();
        }
    }
}
