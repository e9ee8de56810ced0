// Stand-in for the Unity engine: GUILayoutOption, a size given to a GUILayout control.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            FixedWidth
        }

        internal readonly Type _type;
        internal readonly object _value;

        internal GUILayoutOption(Type type, object value)
        {
            _type = type;
            _value = value;
        }
    }
}
