// Stand-in for UnityEngine.Joint (Unity physics joints): the game only collects a ragdoll's joints; they constrain nothing here.
namespace UnityEngine
{
    public class Joint : Component
    {
    }
}
