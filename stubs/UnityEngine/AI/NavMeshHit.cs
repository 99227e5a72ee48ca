// Stand-in for UnityEngine.AI.NavMeshHit (Unity navigation): the result of a NavMesh query.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
