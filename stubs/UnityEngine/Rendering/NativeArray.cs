// Stand-in for Unity.Collections (Unity native containers): NativeArray<T> as a plain managed array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] _items;

        /// <summary>
        /// Allocator and options are ignored here: the array is always a zeroed managed array,
        /// where Unity leaves the memory uninitialized for UninitializedMemory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            _items = new T[length];
        }

        internal NativeArray(T[] items) { _items = items; }

        public bool IsCreated => _items != null;
        public int Length => _items?.Length ?? 0;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        /// <summary>
        /// Copies Length elements without Unity's check that both arrays have the same length, so a
        /// longer destination keeps its extra elements.
        /// </summary>
        public void CopyTo(NativeArray<T> array) => Array.Copy(_items, array._items, Length);

        /// <summary>
        /// Clears only this copy of the struct, so other copies still reach the elements, unlike
        /// Unity, where disposing frees the memory all copies share.
        /// </summary>
        public void Dispose() => _items = null;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(_items ?? Array.Empty<T>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
