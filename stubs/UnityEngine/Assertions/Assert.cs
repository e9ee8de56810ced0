// Stand-in for the Unity engine: Assert, the namespace UnityEngine.Assertions that scripts import; none of them calls an assertion.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
