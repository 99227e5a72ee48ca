// Stand-in for UnityEngine.AI.NavMeshPath (Unity navigation): the corner points of a path.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        /// <summary>A copy of the corners, first = start, last = end (as Unity returns a new array).</summary>
        public Vector3[] corners => (Vector3[])_corners.Clone();

        internal void SetCorners(Vector3[] points) => _corners = (Vector3[])points.Clone();

        internal Vector3[] CornersNoCopy => _corners;
    }
}
