// Stand-in for the Unity engine: Sprite, an image asset that UI Images show; engine content, only referred to here.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
