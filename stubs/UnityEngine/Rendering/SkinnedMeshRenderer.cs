// Stand-in for the Unity engine: SkinnedMeshRenderer, a renderer of a mesh deformed by bones, keeping its mesh and bones.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] _bones = new Transform[0];

        public Mesh sharedMesh { get; set; }

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])_bones.Clone(); }
            set { _bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }
    }
}
