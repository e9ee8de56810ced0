// Stand-in for the Unity engine: Outline, a Shadow drawn in four directions around a Graphic.
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
