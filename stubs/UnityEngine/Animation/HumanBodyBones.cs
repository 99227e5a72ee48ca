// Stand-in for UnityEngine.HumanBodyBones (Unity humanoid animation): names of humanoid bones; only the one the game asks for.
namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0,
    }
}
