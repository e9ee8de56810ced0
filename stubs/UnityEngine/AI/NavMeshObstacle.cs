// Stand-in for the Unity engine: NavMeshObstacle, a behaviour that carves nothing, as there is no navigation mesh here.
namespace UnityEngine.AI
{
    /// <summary>
    /// Unlike Unity's, this stub has no shape, size or carving properties.
    /// </summary>
    public class NavMeshObstacle : Behaviour
    {
    }
}
