// Stand-in for the Unity engine: Mesh, vertices and triangles kept in memory, with bounds computed from the vertices.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private int _subMeshCount;
        private Bounds _bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                var indices = value ?? new int[0];
                foreach (var index in indices)
                {
                    if (index < 0 || index >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + _vertices.Length);
                        return;
                    }
                }
                _triangles = (int[])indices.Clone();
                if (_subMeshCount == 0)
                {
                    _subMeshCount = 1;
                }
            }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        public int subMeshCount
        {
            get { return _subMeshCount; }
        }

        // Meshes made by scripts keep their data readable.
        public bool isReadable
        {
            get { return true; }
        }

        public Bounds bounds
        {
            get { return _bounds; }
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                _bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var bounds = new Bounds(_vertices[0], Vector3.zero);
            for (var i = 1; i < _vertices.Length; i++)
            {
                bounds.Encapsulate(_vertices[i]);
            }
            _bounds = bounds;
        }
    }
}
