// Stand-in for the Unity engine: RuntimeAnimatorController, a named controller with its clips and declared parameters.
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] _clips;
        private readonly AnimatorControllerParameter[] _parameters;

        protected RuntimeAnimatorController()
        {
            _clips = new AnimationClip[0];
            _parameters = new AnimatorControllerParameter[0];
        }

        // A controller as an asset describes it: its clips, named as the states that play them, and its parameters.
        internal RuntimeAnimatorController(string name, AnimationClip[] clips, AnimatorControllerParameter[] parameters)
        {
            this.name = name;
            _clips = clips ?? new AnimationClip[0];
            _parameters = parameters ?? new AnimatorControllerParameter[0];
        }

        public virtual AnimationClip[] animationClips
        {
            get { return (AnimationClip[])_clips.Clone(); }
        }

        internal virtual AnimatorControllerParameter[] Parameters
        {
            get { return _parameters; }
        }

        // The clip the state of that name plays.
        internal virtual AnimationClip FindClip(string stateName)
        {
            return _clips.FirstOrDefault(c => c != null && c.name == stateName);
        }
    }
}
