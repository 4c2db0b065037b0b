// Stand-in for AndroidX.RecyclerView.Widget.ConcatAdapter (androidx.recyclerview): shows the items of several adapters one
// after another; each part makes and binds its own holders and its changes are passed on at its offset.
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public sealed class ConcatAdapter : RecyclerView.Adapter
    {
        readonly List<RecyclerView.Adapter> partes = new List<RecyclerView.Adapter>();
        readonly List<(RecyclerView.Adapter Parte, int Tipo)> tipos = new List<(RecyclerView.Adapter, int)>();

        public ConcatAdapter(params RecyclerView.Adapter[] adapters)
        {
            foreach (var a in adapters) AddAdapter(a);
        }

        public ConcatAdapter(IList<RecyclerView.Adapter> adapters) : this(adapters.ToArray()) { }

        public IList<RecyclerView.Adapter> Adapters => partes.ToList();

        public bool AddAdapter(RecyclerView.Adapter adapter) => AddAdapter(partes.Count, adapter);

        public bool AddAdapter(int index, RecyclerView.Adapter adapter)
        {
            if (partes.Contains(adapter)) return false;
            partes.Insert(index, adapter);
            adapter.RegisterAdapterDataObserver(new Repasse(this, adapter));
            int inicio = Inicio(adapter);
            if (adapter.ItemCount > 0) NotifyItemRangeInserted(inicio, adapter.ItemCount);
            return true;
        }

        public override int ItemCount => partes.Sum(p => p.ItemCount);

        int Inicio(RecyclerView.Adapter parte)
        {
            int inicio = 0;
            foreach (var p in partes)
            {
                if (p == parte) return inicio;
                inicio += p.ItemCount;
            }
            return -1;
        }

        (RecyclerView.Adapter Parte, int Local) Achar(int posicao)
        {
            foreach (var p in partes)
            {
                if (posicao < p.ItemCount) return (p, posicao);
                posicao -= p.ItemCount;
            }
            throw new Java.Lang.IllegalArgumentException("Cannot find wrapper for " + posicao);
        }

        internal int PosicaoLocal(RecyclerView.Adapter parte, int posicaoGlobal)
        {
            int inicio = Inicio(parte);
            return inicio < 0 ? RecyclerView.NoPosition : posicaoGlobal - inicio;
        }

        public override int GetItemViewType(int position)
        {
            var (parte, local) = Achar(position);
            var chave = (parte, parte.GetItemViewType(local));
            int indice = tipos.IndexOf(chave);
            if (indice < 0) { tipos.Add(chave); indice = tipos.Count - 1; }
            return indice;
        }

        public override long GetItemId(int position)
        {
            var (parte, local) = Achar(position);
            return parte.GetItemId(local);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var (parte, tipo) = tipos[viewType];
            return parte.CreateViewHolder(parent, tipo);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var (parte, local) = Achar(position);
            parte.BindViewHolder(holder, local);
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder) => (holder as RecyclerView.ViewHolder)?.BindingAdapter?.OnViewAttachedToWindow(holder);
        public override void OnViewDetachedFromWindow(Java.Lang.Object holder) => (holder as RecyclerView.ViewHolder)?.BindingAdapter?.OnViewDetachedFromWindow(holder);
        public override void OnViewRecycled(Java.Lang.Object holder) => ((holder as RecyclerView.ViewHolder)?.AdaptadorVinculado)?.OnViewRecycled(holder);

        sealed class Repasse : RecyclerView.AdapterDataObserver
        {
            readonly ConcatAdapter concat;
            readonly RecyclerView.Adapter parte;
            public Repasse(ConcatAdapter concat, RecyclerView.Adapter parte) { this.concat = concat; this.parte = parte; }
            int Inicio => concat.Inicio(parte);
            public override void OnChanged() => concat.NotifyDataSetChanged();
            public override void OnItemRangeChanged(int positionStart, int itemCount) => concat.NotifyItemRangeChanged(Inicio + positionStart, itemCount);
            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => concat.NotifyItemRangeChanged(Inicio + positionStart, itemCount, payload);
            public override void OnItemRangeInserted(int positionStart, int itemCount) => concat.NotifyItemRangeInserted(Inicio + positionStart, itemCount);
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => concat.NotifyItemRangeRemoved(Inicio + positionStart, itemCount);
            /// <summary>
            /// Splits a range move into single moves; the library's ConcatAdapter rejects a move of
            /// more than one item with an exception.
            /// </summary>
            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount)
            {
                for (int i = 0; i < itemCount; i++) concat.NotifyItemMoved(Inicio + fromPosition + i, Inicio + toPosition + i);
            }
        }
    }
}
