// Stand-in for AndroidX.RecyclerView.Widget.ListAdapter (androidx.recyclerview): an adapter over a submitted list; each
// new list is compared with the current one (DiffUtil.ItemCallback) and only the differences are notified.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Java.Lang;

namespace AndroidX.RecyclerView.Widget
{
    public abstract class ListAdapter : RecyclerView.Adapter
    {
        readonly DiffUtil.ItemCallback comparador;
        IList<Java.Lang.Object> lista = new List<Java.Lang.Object>();
        int geracao;

        protected ListAdapter(DiffUtil.ItemCallback diffCallback) { comparador = diffCallback; }
        protected ListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IList<Java.Lang.Object> CurrentList => lista.ToList().AsReadOnly();

        public override int ItemCount => lista.Count;

        protected virtual Java.Lang.Object GetItem(int position) => lista[position];

        public virtual void SubmitList(IList list) => SubmitList(list, null);

        /// <summary>The list's items as Java objects (plain .NET values wrapped, as the binding does when it copies a list to Java).</summary>
        public virtual void SubmitList(IList list, IRunnable commitCallback)
        {
            int minha = ++geracao;
            // Submitting the same list instance again still builds a new list and dispatches a
            // diff here; the library ignores it and only runs the commit callback.
            var nova = list == null ? new List<Java.Lang.Object>() : list.Cast<object>().Select(ParaJava).ToList();
            void Aplicar()
            {
                if (minha != geracao) return;
                var anterior = lista;
                if (anterior.Count == 0 || nova.Count == 0)
                {
                    lista = nova;
                    if (anterior.Count > 0) NotifyItemRangeRemoved(0, anterior.Count);
                    if (nova.Count > 0) NotifyItemRangeInserted(0, nova.Count);
                }
                else
                {
                    var resultado = DiffUtil.CalculateDiff(new Comparacao(comparador, anterior, nova));
                    lista = nova;
                    resultado.DispatchUpdatesTo(this);
                }
                OnCurrentListChanged(anterior, lista);
                commitCallback?.Run();
            }
            // This stub computes the diff on the UI thread, directly when already on it. The
            // library computes it on a background thread and applies the result on the main
            // thread.
            if (Android.Host.Dispositivo.EhThreadDaUi) Aplicar();
            else Android.Host.Dispositivo.Post(Aplicar);
        }

        public virtual void OnCurrentListChanged(IList<Java.Lang.Object> previousList, IList<Java.Lang.Object> currentList) { }

        internal static Java.Lang.Object ParaJava(object item) => item == null ? null : item as Java.Lang.Object ?? new ObjetoEmbrulhado(item);

        /// <summary>A .NET value carried as a Java object; Instance gives it back.</summary>
        sealed class ObjetoEmbrulhado : Java.Lang.Object
        {
            public ObjetoEmbrulhado(object instance) { Instance = instance; }
            public object Instance { get; }
            public override bool Equals(object obj) => obj is ObjetoEmbrulhado outro && Equals(Instance, outro.Instance);
            public override int GetHashCode() => Instance.GetHashCode();
            public override string ToString() => Instance.ToString();
        }

        sealed class Comparacao : DiffUtil.Callback
        {
            readonly DiffUtil.ItemCallback cb;
            readonly IList<Java.Lang.Object> antiga, nova;
            public Comparacao(DiffUtil.ItemCallback cb, IList<Java.Lang.Object> antiga, IList<Java.Lang.Object> nova) { this.cb = cb; this.antiga = antiga; this.nova = nova; }
            public override int OldListSize => antiga.Count;
            public override int NewListSize => nova.Count;
            public override bool AreItemsTheSame(int o, int n) => antiga[o] == null || nova[n] == null ? antiga[o] == nova[n] : cb.AreItemsTheSame(antiga[o], nova[n]);
            public override bool AreContentsTheSame(int o, int n) => antiga[o] == null || nova[n] == null ? antiga[o] == nova[n] : cb.AreContentsTheSame(antiga[o], nova[n]);
            public override Java.Lang.Object GetChangePayload(int o, int n) => antiga[o] == null || nova[n] == null ? null : cb.GetChangePayload(antiga[o], nova[n]);
        }
    }
}
