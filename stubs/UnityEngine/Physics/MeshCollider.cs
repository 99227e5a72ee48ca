// Stand-in for UnityEngine.MeshCollider (Unity physics): no mesh geometry; treated as its mesh's local box (a unit box unless the host sets one).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        /// <summary>Local-space box of the mesh; set by the host through Stubs.PhysicsHost.SetMeshBounds.</summary>
        internal Bounds meshBounds = new Bounds(Vector3.zero, Vector3.one);

        internal override Bounds LocalBox() => meshBounds;
    }
}
