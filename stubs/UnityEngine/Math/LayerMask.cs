// Stand-in for UnityEngine.LayerMask (Unity physics layers): a bit mask of layers (bit n = layer n), interchangeable with int.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };
    }
}
