// Stand-in for AndroidX.RecyclerView.Widget.RecyclerView.Adapter / ViewHolder (androidx.recyclerview): the adapter makes
// and binds holders and tells its observers (the RecyclerView) of each change; a holder keeps its item view and position.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> observadores = new List<AdapterDataObserver>();
            bool idsEstaveis;

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoId;

            public bool HasStableIds
            {
                get => idsEstaveis;
                set
                {
                    if (observadores.Count > 0) throw new Java.Lang.IllegalStateException("Cannot change whether this adapter has stable IDs while the adapter has registered observers.");
                    idsEstaveis = value;
                }
            }

            public bool HasObservers => observadores.Count > 0;
            public StateRestorationPolicy GetStateRestorationPolicy() => politica;
            StateRestorationPolicy politica = StateRestorationPolicy.Allow;

            public void SetStateRestorationPolicy(StateRestorationPolicy strategy)
            {
                politica = strategy;
                foreach (var o in observadores.ToList()) o.OnStateRestorationPolicyChanged();
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual bool OnFailedToRecycleView(Java.Lang.Object holder) => false;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                if (holder == null) throw new Java.Lang.NullPointerException("OnCreateViewHolder returned null");
                if (holder.ItemView.Parent != null) throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created. Ensure that you are not passing 'true' to the attachToRoot parameter of LayoutInflater.inflate(..., boolean attachToRoot)");
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.AdaptadorVinculado = this;
                holder.PosicaoNoAdaptador = position;
                if (idsEstaveis) holder.ItemId = GetItemId(position);
                OnBindViewHolder(holder, position, holder.Cargas ?? new List<Java.Lang.Object>());
            }

            public void RegisterAdapterDataObserver(AdapterDataObserver observer)
            {
                if (!observadores.Contains(observer)) observadores.Add(observer);
            }

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => observadores.Remove(observer);

            public void NotifyDataSetChanged() { foreach (var o in observadores.ToList()) o.OnChanged(); }
            public void NotifyItemChanged(int position) => NotifyItemRangeChanged(position, 1);
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => NotifyItemRangeChanged(position, 1, payload);
            public void NotifyItemRangeChanged(int positionStart, int itemCount) { foreach (var o in observadores.ToList()) o.OnItemRangeChanged(positionStart, itemCount); }
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) { foreach (var o in observadores.ToList()) o.OnItemRangeChanged(positionStart, itemCount, payload); }
            public void NotifyItemInserted(int position) => NotifyItemRangeInserted(position, 1);
            public void NotifyItemRangeInserted(int positionStart, int itemCount) { foreach (var o in observadores.ToList()) o.OnItemRangeInserted(positionStart, itemCount); }
            public void NotifyItemRemoved(int position) => NotifyItemRangeRemoved(position, 1);
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) { foreach (var o in observadores.ToList()) o.OnItemRangeRemoved(positionStart, itemCount); }
            public void NotifyItemMoved(int fromPosition, int toPosition) { foreach (var o in observadores.ToList()) o.OnItemRangeMoved(fromPosition, toPosition, 1); }

            public sealed class StateRestorationPolicy : Java.Lang.Object
            {
                public static readonly StateRestorationPolicy Allow = new StateRestorationPolicy("ALLOW");
                public static readonly StateRestorationPolicy PreventWhenEmpty = new StateRestorationPolicy("PREVENT_WHEN_EMPTY");
                public static readonly StateRestorationPolicy Prevent = new StateRestorationPolicy("PREVENT");
                readonly string nome;
                StateRestorationPolicy(string nome) { this.nome = nome; }
                public override string ToString() => nome;
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }
            public int ItemViewType { get; internal set; } = InvalidType;
            public long ItemId { get; internal set; } = NoId;
            public bool IsRecyclable { get; set; } = true;

            internal RecyclerView Recycler { get; set; }
            internal int Posicao { get; set; } = NoPosition;
            internal Adapter AdaptadorVinculado { get; set; }
            internal int PosicaoNoAdaptador { get; set; } = NoPosition;
            /// <summary>The payloads of the changes it is to be rebound with; null: bound in full.</summary>
            internal List<Java.Lang.Object> Cargas { get; set; }

            /// <summary>
            /// Layout and adapter positions are the same value in this stub: the position of the
            /// last layout. In the library, adapter positions take into account changes notified
            /// since that layout.
            /// </summary>
            public int LayoutPosition => Posicao;
            public int AbsoluteAdapterPosition => Posicao;
            [Obsolete] public int AdapterPosition => Posicao;
            /// <summary>
            /// This is always NoPosition here; the library gives the earlier position during
            /// predictive animations.
            /// </summary>
            public int OldPosition => NoPosition;
            public Adapter BindingAdapter => Posicao == NoPosition ? null : AdaptadorVinculado;

            /// <summary>The position inside the adapter that bound it (a part of a ConcatAdapter gives its own position).</summary>
            public int BindingAdapterPosition
            {
                get
                {
                    if (Posicao == NoPosition || Recycler == null) return NoPosition;
                    var raiz = Recycler.GetAdapter();
                    if (raiz == AdaptadorVinculado) return Posicao;
                    return raiz is ConcatAdapter concat ? concat.PosicaoLocal(AdaptadorVinculado, Posicao) : NoPosition;
                }
            }

            /// <summary>
            /// This is a plain flag in this stub. In the library, calls to setIsRecyclable(false)
            /// are counted and must each be matched by a call with true before the holder can be
            /// recycled again.
            /// </summary>
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;

            public override string ToString() => GetType().Name + "{" + Handle.ToString("x") + " position=" + Posicao + " id=" + ItemId + "}";
        }
    }
}
