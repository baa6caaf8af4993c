// Stand-in for Unity's NativeArray<T> (Unity.Collections): a fixed-length buffer backed by a managed array.
// Copies of the struct share the same buffer, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] m_array;

        /// <summary>
        /// The allocator and options are ignored, so the buffer is always zero-filled. In Unity,
        /// UninitializedMemory leaves the memory uninitialized.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            m_array = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            m_array = (T[])array.Clone();
        }

        public int Length { get { return m_array == null ? 0 : m_array.Length; } }

        public bool IsCreated { get { return m_array != null; } }

        public T this[int index]
        {
            get { return Buffer[index]; }
            set { Buffer[index] = value; }
        }

        private T[] Buffer
        {
            get
            {
                if (m_array == null) throw new ObjectDisposedException("NativeArray", "The NativeArray has been deallocated.");
                return m_array;
            }
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != Length) throw new ArgumentException("source and destination length must be the same");
            Array.Copy(array, Buffer, array.Length);
        }

        public void CopyFrom(NativeArray<T> array)
        {
            CopyFrom(array.Buffer);
        }

        public void CopyTo(T[] array)
        {
            if (array.Length != Length) throw new ArgumentException("source and destination length must be the same");
            Array.Copy(Buffer, array, array.Length);
        }

        public void CopyTo(NativeArray<T> array)
        {
            CopyTo(array.Buffer);
        }

        public T[] ToArray()
        {
            return (T[])Buffer.Clone();
        }

        public void Dispose()
        {
            if (m_array == null) throw new ObjectDisposedException("NativeArray", "The NativeArray has already been deallocated.");
            // Only this copy is cleared. Other copies of the struct keep working on the shared
            // buffer, whereas in Unity disposing one copy invalidates all of them.
            m_array = null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Buffer).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    // Marks a job field that the job only reads.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    // Marks a job field that the job only writes.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute
    {
    }
}
