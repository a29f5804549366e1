// Stand-in for Unity.Collections: native containers backed by managed arrays and lists.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp,
        TempJob,
        Persistent
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] _items;

        public NativeArray(T[] p_array, Allocator p_allocator)
        {
            // The allocator is ignored and a managed copy is kept, while Unity copies into native
            // memory of that allocator.
            _items = (T[])p_array.Clone();
        }

        public int Length => _items.Length;

        public T this[int p_index] => _items[p_index];

        public T[] ToArray() => (T[])_items.Clone();

        public void Dispose() => _items = null;
    }

    public struct NativeList<T> : IDisposable where T : struct
    {
        private List<T> _items;

        public NativeList(int p_initialCapacity, Allocator p_allocator)
        {
            _items = new List<T>(p_initialCapacity);
        }

        public void Add(in T p_value) => _items.Add(p_value);

        public NativeArray<T> AsArray() => new NativeArray<T>(_items.ToArray(), Allocator.Temp);

        public void Dispose() => _items = null;
    }
}
