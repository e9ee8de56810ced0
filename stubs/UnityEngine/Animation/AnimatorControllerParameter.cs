// Stand-in for the Unity engine: AnimatorControllerParameter, the name and type of a parameter an animator controller declares.
namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public int nameHash
        {
            get { return Animator.StringToHash(name); }
        }

        public AnimatorControllerParameterType type { get; set; }
    }
}
