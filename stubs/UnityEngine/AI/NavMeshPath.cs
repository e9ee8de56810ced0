// Stand-in for the Unity engine: NavMeshPath and NavMeshPathStatus, the corners NavMesh.CalculatePath found.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        internal Vector3[] _corners = new Vector3[0];
        /// <summary>
        /// Unity exposes this as status; this stub doesn't.
        /// </summary>
        internal NavMeshPathStatus _status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners
        {
            get { return (Vector3[])_corners.Clone(); }
        }
    }

    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }
}
