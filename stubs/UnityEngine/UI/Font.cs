// Stand-in for the Unity engine: Font, a font asset that Text refers to; engine content, only referred to here.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
