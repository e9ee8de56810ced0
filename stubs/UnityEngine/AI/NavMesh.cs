// Stand-in for the Unity engine: NavMesh, with no baked mesh: all the ground is one walkable area without edges.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The mask of Unity's built-in "Walkable" area, the one area the ground has here.
        private const int WalkableMask = 1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit(sourcePosition, Vector3.zero, 0f, WalkableMask, true);
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path._corners = new[] { sourcePosition, targetPosition };
            path._status = NavMeshPathStatus.PathComplete;
            return true;
        }

        // Nothing blocks the way: the ray reaches the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit(targetPosition, Vector3.zero, Vector3.Distance(sourcePosition, targetPosition), WalkableMask, false);
            return false;
        }

        // There is no edge to find.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit(Vector3.positiveInfinity, Vector3.zero, float.PositiveInfinity, 0, false);
            return false;
        }
    }
}
