// Stand-in for the Unity engine: LineRenderer, a renderer of lines.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
    }
}
