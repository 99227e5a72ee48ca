// Stand-in for UnityEngine.AnimationCurve (Unity animation curves): the game only keeps one as a serialized field and never evaluates it.
namespace UnityEngine
{
    public class AnimationCurve
    {
    }
}
