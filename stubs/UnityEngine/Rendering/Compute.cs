// Stand-in for UnityEngine.ComputeBuffer, ComputeShader and UnityEngine.Rendering.AsyncGPUReadback (Unity GPU compute): buffers hold real data; dispatches are recorded, not run (the GPU is the host's part).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
    public sealed class ComputeBuffer : IDisposable
    {
        internal byte[] data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
            this.stride = stride;
            data = new byte[count * stride];
        }

        public int count { get; }
        public int stride { get; }
        internal bool released => data == null;

        /// <summary>Fills the buffer from an array (what a kernel writing it would leave there).</summary>
        public void SetData<T>(T[] values) where T : struct =>
            MemoryMarshal.AsBytes(values.AsSpan()).Slice(0, Math.Min(data.Length, values.Length * Marshal.SizeOf<T>())).CopyTo(data);

        public void GetData<T>(T[] values) where T : struct
        {
            var bytes = MemoryMarshal.AsBytes(values.AsSpan());
            data.AsSpan(0, Math.Min(data.Length, bytes.Length)).CopyTo(bytes);
        }

        public void Release() => data = null;

        public void Dispose() => Release();
    }

    public sealed class ComputeShader : Object
    {
        readonly List<string> _kernels;
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal (int kernel, int x, int y, int z)? lastDispatch;
        internal int dispatchCount;

        internal ComputeShader(string name, string[] kernels)
        {
            this.name = name;
            _kernels = new List<string>(kernels);
        }

        /// <summary>Index of a kernel the host declared, or -1.</summary>
        public int FindKernel(string name) => _kernels.IndexOf(name);

        public void SetInt(string name, int val) => values[name] = val;
        public void SetTexture(int kernelIndex, string name, Texture texture) => values[name] = texture;
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => values[name] = buffer;

        /// <summary>Recorded only: the kernel does not run.</summary>
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            lastDispatch = (kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ);
            dispatchCount++;
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class AsyncGPUReadback
    {
        /// <summary>Copies the buffer's data now; the request reports done from the next frame on.</summary>
        public static AsyncGPUReadbackRequest Request(ComputeBuffer src) =>
            new AsyncGPUReadbackRequest(src == null || src.released ? null : (byte[])src.data.Clone(), Time.frameCount);
    }

    public struct AsyncGPUReadbackRequest
    {
        readonly byte[] _data;
        readonly int _frame;

        internal AsyncGPUReadbackRequest(byte[] data, int frame)
        {
            _data = data;
            _frame = frame;
        }

        public bool done => _data == null || Time.frameCount > _frame;
        public bool hasError => _data == null;

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            if (!done || hasError)
                throw new InvalidOperationException("Cannot access the data of a readback that is not done or has failed.");
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(_data).ToArray());
        }
    }
}
