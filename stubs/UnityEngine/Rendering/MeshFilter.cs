// Stand-in for the Unity engine: MeshFilter, which holds the mesh a renderer draws.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
