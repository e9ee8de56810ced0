// Stand-in for the Unity engine: Mesh. No geometry is loaded or built here, so every mesh is empty.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public int vertexCount
        {
            get { return 0; }
        }

        public int subMeshCount
        {
            get { return 0; }
        }

        // Meshes made by scripts keep their data readable.
        public bool isReadable
        {
            get { return true; }
        }

        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }
    }
}
