// Stand-in for Android.Util.SparseArray (Mono.Android): values kept by int key, in key order.
using System.Collections.Generic;

namespace Android.Util
{
    public class SparseArray : Java.Lang.Object
    {
        protected readonly SortedList<int, object> itens = new SortedList<int, object>();

        public SparseArray() { }
        /// <summary>
        /// initialCapacity is ignored here; Android uses it only to size its arrays, so the
        /// contents behave the same.
        /// </summary>
        public SparseArray(int initialCapacity) { }

        public int Size() => itens.Count;
        public void Clear() => itens.Clear();
        public int IndexOfKey(int key) => itens.IndexOfKey(key);
        public int KeyAt(int index) => itens.Keys[index];
        public void Delete(int key) => itens.Remove(key);
        public void Remove(int key) => itens.Remove(key);
        public void RemoveAt(int index) => itens.RemoveAt(index);
        public Java.Lang.Object Get(int key) => itens.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public void Put(int key, Java.Lang.Object value) => itens[key] = value;
        public void Append(int key, Java.Lang.Object value) => itens[key] = value;
        public Java.Lang.Object ValueAt(int index) => itens.Values[index] as Java.Lang.Object;
    }

    public class SparseArray<E> : SparseArray
    {
        public SparseArray() { }
        public SparseArray(int initialCapacity) : base(initialCapacity) { }

        public new E Get(int key) => itens.TryGetValue(key, out var v) ? (E)v : default;
        public E Get(int key, E valueIfKeyNotFound) => itens.TryGetValue(key, out var v) ? (E)v : valueIfKeyNotFound;
        public void Put(int key, E value) => itens[key] = value;
        public void Append(int key, E value) => itens[key] = value;
        public new E ValueAt(int index) => (E)itens.Values[index];
    }
}
