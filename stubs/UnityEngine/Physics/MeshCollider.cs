// Stand-in for the Unity engine: MeshCollider, a mesh whose bounds, turned and scaled by the transform, stand for its shape.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        private Mesh _sharedMesh;
        private bool _sharedMeshSet;

        public Mesh sharedMesh
        {
            get
            {
                // Unity gives a new mesh collider the mesh of its object's MeshFilter.
                if (!_sharedMeshSet && gameObject != null)
                {
                    var filter = GetComponent<MeshFilter>();
                    if (filter != null)
                    {
                        _sharedMesh = filter.sharedMesh;
                        _sharedMeshSet = true;
                    }
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _sharedMeshSet = true;
            }
        }

        internal override Bounds WorldBounds()
        {
            var mesh = sharedMesh;
            if (mesh == null)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            var meshBounds = mesh.bounds;
            return TransformBox(meshBounds.center, meshBounds.size);
        }
    }
}
