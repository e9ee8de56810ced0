/*
 * Serves animation clips from a list assigned to this ScriptableObject, matching a config to a
 * clip when the clip's name equals the config's Name and skipping null entries. The first match
 * wins, and a lookup with no match gives null. Loading finishes synchronously by calling the
 * callback with that result, and audio is not supported.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    public class SOAnimationResourceProvider : ScriptableObject, IAnimationResourceProvider
    {
        public string Guid;
        public List<AnimationClip> clips = new List<AnimationClip>();

        #region IAnimationResourceProvider implementation

        public bool HasAnimation(AutoAnimationAnimConfig animation)
        {
            return clips.Exists(clip => clip != null && clip.name == animation.Name);
        }

        public AnimationClip GetAnimation(AutoAnimationAnimConfig animation)
        {
            var clip = clips.Find(c => c != null && c.name == animation.Name);
            return clip;
        }

        public void LoadAnimationAsync(AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete)
        {
            AnimationClip clip = GetAnimation(animation);
            onComplete(clip);
        }

        public AudioClip GetAudio(AutoAnimationAnimConfig animation)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
