// Stand-in for the Unity engine: BillboardRenderer, a renderer of billboards.
namespace UnityEngine
{
    public class BillboardRenderer : Renderer
    {
    }
}
