// Stand-in for the Unity engine: AnimatorOverrideController, a controller that plays other clips in place of its base controller's.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                if (_overrides.TryGetValue(name, out clip))
                {
                    return clip;
                }
                return runtimeAnimatorController == null ? null : runtimeAnimatorController.FindClip(name);
            }
            set
            {
                if (value == null)
                {
                    _overrides.Remove(name);
                }
                else
                {
                    _overrides[name] = value;
                }
            }
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                if (runtimeAnimatorController == null)
                {
                    return new AnimationClip[0];
                }
                return runtimeAnimatorController.animationClips.Select(c => c == null ? null : this[c.name]).ToArray();
            }
        }

        internal override AnimatorControllerParameter[] Parameters
        {
            get { return runtimeAnimatorController == null ? new AnimatorControllerParameter[0] : runtimeAnimatorController.Parameters; }
        }

        internal override AnimationClip FindClip(string stateName)
        {
            // State names serve as clip names here, since clips carry their state's name; Unity's
            // indexer is keyed by the original clip's name.
            return this[stateName];
        }
    }
}
