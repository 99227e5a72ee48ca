// Stand-in for UnityEngine.AI.NavMesh (Unity navigation): no baked mesh; every point counts as on the mesh and every path is a straight line.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest point on the mesh: the point itself, always found.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        /// <summary>Fills path with the straight path from source to target (corners: start, end); always succeeds.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetCorners(new[] { sourcePosition, targetPosition });
            return true;
        }
    }
}
