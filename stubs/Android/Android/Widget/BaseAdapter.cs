// Stand-in for Android.Widget.BaseAdapter and BaseAdapter<T> (Mono.Android): tells its observers (the adapter views)
// when the data changed, so they bind a view for every item again.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observadores = new List<DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        /// <summary>
        /// A null or already registered observer is ignored here, where Android throws
        /// IllegalArgumentException or IllegalStateException.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            if (observer != null && !_observadores.Contains(observer)) _observadores.Add(observer);
        }

        /// <summary>
        /// An observer that is not registered is ignored here, where Android throws
        /// IllegalStateException.
        /// </summary>
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observadores.Remove(observer);

        /// <summary>
        /// Observers are told in registration order here, while Android goes through them from the
        /// last registered to the first.
        /// </summary>
        public virtual void NotifyDataSetChanged()
        {
            foreach (var o in _observadores.ToArray()) o.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            foreach (var o in _observadores.ToArray()) o.OnInvalidated();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => ObjetoJava.Embrulhar(this[position]);
    }

    // A C# value handed to Java code: its Instance is the value itself (as Mono.Android's JavaObject wrapper).
    internal sealed class ObjetoJava : Java.Lang.Object
    {
        ObjetoJava(object instancia) { Instance = instancia; }

        public object Instance { get; }

        public static Java.Lang.Object Embrulhar(object valor)
        {
            switch (valor)
            {
                case null: return null;
                case Java.Lang.Object j: return j;
                case string s: return new Java.Lang.String(s);
                default: return new ObjetoJava(valor);
            }
        }

        public static object Desembrulhar(Java.Lang.Object valor) => valor is ObjetoJava o ? o.Instance : valor;

        public override string ToString() => Instance?.ToString();
        public override bool Equals(object obj) => obj is ObjetoJava o ? Equals(Instance, o.Instance) : Equals(Instance, obj);
        public override int GetHashCode() => Instance?.GetHashCode() ?? 0;
    }
}
