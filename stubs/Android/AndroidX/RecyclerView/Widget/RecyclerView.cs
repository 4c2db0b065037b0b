// Stand-in for AndroidX.RecyclerView.Widget.RecyclerView (androidx.recyclerview): with an adapter and a layout manager,
// every item gets a holder (OnCreateViewHolder) bound to its position (OnBindViewHolder) whose view is a child, kept in
// step with the adapter's Notify* calls; scroll listeners hear OnScrolled after each layout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int InvalidType = -1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        public const int TouchSlopDefault = 0;

        readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly HashSet<ViewHolder> aVincular = new HashSet<ViewHolder>();
        readonly List<ItemDecoration> decoracoes = new List<ItemDecoration>();
        readonly List<OnScrollListener> ouvintesDeRolagem = new List<OnScrollListener>();
        readonly Observador observador;
        readonly RecycledViewPool piscina = new RecycledViewPool();
        Adapter adaptador;
        LayoutManager gerenciador;
        ItemAnimator animador = new DefaultItemAnimator();
        bool layoutAgendado;

        public RecyclerView(Context context) : this(context, null) { }
        public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            observador = new Observador(this);
            // app:layoutManager names the layout manager class, as RecyclerView.createLayoutManager reads it: a name
            // starting with '.' is under the app's package, one without a dot under androidx.recyclerview.widget.
            var nome = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "layoutManager");
            if (string.IsNullOrEmpty(nome)) return;
            if (nome.StartsWith(".")) nome = context.PackageName + nome;
            else if (!nome.Contains('.')) nome = "androidx.recyclerview.widget." + nome;
            // The class is looked up by its Java-style name, ignoring case, among the loaded .NET
            // assemblies. A missing one throws InvalidOperationException here, where the library
            // throws IllegalStateException.
            var tipo = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(nome.Replace('$', '+'), false, true))
                .FirstOrDefault(t => t != null && typeof(LayoutManager).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("Unable to find LayoutManager " + nome);
            var comAtributos = tipo.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet), typeof(int), typeof(int) });
            SetLayoutManager((LayoutManager)(comAtributos != null
                ? comAtributos.Invoke(new object[] { context, attrs, defStyleAttr, 0 })
                : Activator.CreateInstance(tipo)));
        }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { observador = new Observador(this); }

        public bool HasFixedSize { get; set; }
        public int ScrollState { get; private set; } = ScrollStateIdle;
        public OnFlingListener OnFlingListenerValue { get; private set; }
        public bool NestedScrollingEnabled { get; set; } = true;

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public virtual Adapter GetAdapter() => adaptador;

        public virtual void SetAdapter(Adapter adapter) => TrocarAdaptador(adapter);
        /// <summary>
        /// The flag is ignored in this stub, so the old holders are always recycled; the library
        /// can keep them for reuse when it is false.
        /// </summary>
        public virtual void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => TrocarAdaptador(adapter);

        void TrocarAdaptador(Adapter adapter)
        {
            if (adaptador != null)
            {
                adaptador.UnregisterAdapterDataObserver(observador);
                LimparHolders();
                adaptador.OnDetachedFromRecyclerView(this);
            }
            adaptador = adapter;
            if (adaptador != null)
            {
                adaptador.RegisterAdapterDataObserver(observador);
                adaptador.OnAttachedToRecyclerView(this);
                for (int i = 0; i < adaptador.ItemCount; i++) holders.Add(null);
            }
            Relayout();
        }

        public virtual LayoutManager GetLayoutManager() => gerenciador;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            if (gerenciador == layout) return;
            if (gerenciador != null) { LimparHolders(); gerenciador.RecyclerView = null; }
            gerenciador = layout;
            if (gerenciador != null) gerenciador.RecyclerView = this;
            if (adaptador != null) for (int i = 0; i < adaptador.ItemCount; i++) holders.Add(null);
            Relayout();
        }

        public ItemAnimator GetItemAnimator() => animador;
        public void SetItemAnimator(ItemAnimator animator) => animador = animator;
        public RecycledViewPool GetRecycledViewPool() => piscina;
        /// <summary>
        /// Both calls do nothing in this stub. The given pool and cache size are ignored, unlike
        /// the library, which uses them.
        /// </summary>
        public void SetRecycledViewPool(RecycledViewPool pool) { }
        public void SetItemViewCacheSize(int size) { }

        /// <summary>
        /// The decorations are only stored here. They are never asked for offsets or drawn, unlike
        /// in the library.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => decoracoes.Add(decor);
        public void AddItemDecoration(ItemDecoration decor, int index) => decoracoes.Insert(index < 0 ? decoracoes.Count : index, decor);
        public void RemoveItemDecoration(ItemDecoration decor) => decoracoes.Remove(decor);
        public void RemoveItemDecorationAt(int index) => decoracoes.RemoveAt(index);
        public int ItemDecorationCount => decoracoes.Count;
        public ItemDecoration GetItemDecorationAt(int index) => decoracoes[index];

        public void AddOnScrollListener(OnScrollListener listener) => ouvintesDeRolagem.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => ouvintesDeRolagem.Remove(listener);
        public void ClearOnScrollListeners() => ouvintesDeRolagem.Clear();

        public virtual void SetOnFlingListener(OnFlingListener onFlingListener) => OnFlingListenerValue = onFlingListener;

        /// <summary>
        /// Listeners hear OnScrolled(0, 0) at once and no view moves. In the library the layout
        /// manager scrolls on the next layout.
        /// </summary>
        public virtual void ScrollToPosition(int position)
        {
            gerenciador?.ScrollToPosition(position);
            DespacharRolagem(0, 0);
        }

        /// <summary>
        /// This stub calls the layout manager's ScrollToPosition rather than its
        /// SmoothScrollToPosition. The state then goes to settling and back to idle within this
        /// call, with no animation.
        /// </summary>
        public virtual void SmoothScrollToPosition(int position)
        {
            if (gerenciador == null) return;
            MudarEstadoDeRolagem(ScrollStateSettling);
            gerenciador.ScrollToPosition(position);
            DespacharRolagem(0, 0);
            MudarEstadoDeRolagem(ScrollStateIdle);
        }

        /// <summary>
        /// No view moves here: listeners get a single OnScrolled with the full dx and dy between
        /// the settling and idle states.
        /// </summary>
        public virtual void SmoothScrollBy(int dx, int dy)
        {
            if (gerenciador == null || dx == 0 && dy == 0) return;
            MudarEstadoDeRolagem(ScrollStateSettling);
            DespacharRolagem(dx, dy);
            MudarEstadoDeRolagem(ScrollStateIdle);
        }

        public virtual void StopScroll() => MudarEstadoDeRolagem(ScrollStateIdle);

        public ViewHolder FindViewHolderForAdapterPosition(int position) =>
            position >= 0 && position < holders.Count && holders[position] != null && holders[position].ItemView.Parent == this ? holders[position] : null;

        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);
        /// <summary>
        /// The adapter's HasStableIds is not checked here; the library returns null when the
        /// adapter has no stable IDs.
        /// </summary>
        public ViewHolder FindViewHolderForItemId(long id) => holders.FirstOrDefault(h => h != null && h.ItemId == id && id != NoId);

        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h != null && h.ItemView == child);
        public View FindContainingItemView(View view)
        {
            while (view != null && view.Parent != this) view = view.Parent as View;
            return view;
        }
        public ViewHolder FindContainingViewHolder(View view) => GetChildViewHolder(FindContainingItemView(view));
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AbsoluteAdapterPosition ?? NoPosition;
        public int GetChildLayoutPosition(View child) => GetChildViewHolder(child)?.LayoutPosition ?? NoPosition;
        public long GetChildItemId(View child) => GetChildViewHolder(child)?.ItemId ?? NoId;

        // ---- keeping the holders in step with the adapter ----

        void LimparHolders()
        {
            foreach (var h in holders.Where(h => h != null).ToList()) Reciclar(h);
            holders.Clear();
            aVincular.Clear();
        }

        void Reciclar(ViewHolder h)
        {
            if (h.ItemView.Parent == this)
            {
                RemoveView(h.ItemView);
                adaptador?.OnViewDetachedFromWindow(h);
            }
            h.Posicao = NoPosition;
            adaptador?.OnViewRecycled(h);
        }

        /// <summary>Asks for a layout (requestLayout): the items are laid out once, through the layout manager, on the UI loop's next turn, after every change notified until then.</summary>
        internal void Relayout()
        {
            if (gerenciador == null || adaptador == null || layoutAgendado) return;
            layoutAgendado = true;
            Android.Host.Dispositivo.Post(() => { layoutAgendado = false; gerenciador?.OnLayoutChildren(new Recycler(this), new State(this)); });
        }

        /// <summary>The layout itself: every position gets a holder of its view type, bound if new or changed, as a child in order.</summary>
        internal void DisporItens()
        {
            if (adaptador == null) return;
            int total = adaptador.ItemCount;
            while (holders.Count < total) holders.Add(null);
            while (holders.Count > total)
            {
                var sobra = holders[holders.Count - 1];
                holders.RemoveAt(holders.Count - 1);
                if (sobra != null) Reciclar(sobra);
            }
            for (int pos = 0; pos < total; pos++)
            {
                int tipo = adaptador.GetItemViewType(pos);
                var h = holders[pos];
                if (h == null || h.ItemViewType != tipo)
                {
                    if (h != null) Reciclar(h);
                    h = adaptador.CreateViewHolder(this, tipo);
                    holders[pos] = h;
                    aVincular.Add(h);
                }
                h.Recycler = this;
                h.Posicao = pos;
                if (aVincular.Remove(h)) adaptador.BindViewHolder(h, pos);
            }
            aVincular.Clear();
            for (int pos = 0; pos < total; pos++)
            {
                var vista = holders[pos].ItemView;
                if (GetChildAt(pos) == vista) continue;
                bool eraFilho = vista.Parent == this;
                if (eraFilho) RemoveView(vista);
                else if (vista.Parent is ViewGroup outro) outro.RemoveView(vista);
                AddView(vista, pos, vista.LayoutParameters ?? GenerateDefaultLayoutParams());
                if (!eraFilho) adaptador.OnViewAttachedToWindow(holders[pos]);
            }
            while (ChildCount > total)
            {
                var vista = GetChildAt(ChildCount - 1);
                RemoveViewAt(ChildCount - 1);
                var h = GetChildViewHolder(vista);
                if (h != null) adaptador.OnViewDetachedFromWindow(h);
            }
            Android.Host.Dispositivo.Post(() => DespacharRolagem(0, 0));
        }

        void DespacharRolagem(int dx, int dy)
        {
            OnScrolled(dx, dy);
            foreach (var ouvinte in ouvintesDeRolagem.ToList()) ouvinte.OnScrolled(this, dx, dy);
        }

        void MudarEstadoDeRolagem(int estado)
        {
            if (ScrollState == estado) return;
            ScrollState = estado;
            OnScrollStateChanged(estado);
            foreach (var ouvinte in ouvintesDeRolagem.ToList()) ouvinte.OnScrollStateChanged(this, estado);
        }

        public virtual void OnScrolled(int dx, int dy) { }
        public virtual void OnScrollStateChanged(int state) { }

        internal int Quantidade => holders.Count;

        // The adapter's changes, applied to the holders by position; the next layout creates and binds what is missing.
        sealed class Observador : AdapterDataObserver
        {
            readonly RecyclerView rv;
            public Observador(RecyclerView rv) { this.rv = rv; }

            public override void OnChanged()
            {
                foreach (var h in rv.holders.Where(h => h != null)) { rv.aVincular.Add(h); h.Cargas = null; }
                rv.Relayout();
            }

            public override void OnItemRangeChanged(int positionStart, int itemCount) => OnItemRangeChanged(positionStart, itemCount, null);

            // A holder is rebound with the payloads of its changes since its last bind; a change without one binds it in full.
            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload)
            {
                for (int i = positionStart; i < positionStart + itemCount && i < rv.holders.Count; i++)
                {
                    var h = rv.holders[i];
                    if (h == null) continue;
                    if (rv.aVincular.Add(h)) h.Cargas = new List<Java.Lang.Object>();
                    if (payload == null) h.Cargas = null; else h.Cargas?.Add(payload);
                }
                rv.Relayout();
            }

            public override void OnItemRangeInserted(int positionStart, int itemCount)
            {
                int inicio = Math.Min(Math.Max(positionStart, 0), rv.holders.Count);
                rv.holders.InsertRange(inicio, Enumerable.Repeat<ViewHolder>(null, itemCount));
                rv.Relayout();
            }

            public override void OnItemRangeRemoved(int positionStart, int itemCount)
            {
                for (int i = 0; i < itemCount && positionStart < rv.holders.Count; i++)
                {
                    var h = rv.holders[positionStart];
                    rv.holders.RemoveAt(positionStart);
                    if (h != null) { rv.aVincular.Remove(h); rv.Reciclar(h); }
                }
                rv.Relayout();
            }

            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    if (fromPosition >= rv.holders.Count) break;
                    var h = rv.holders[fromPosition];
                    rv.holders.RemoveAt(fromPosition);
                    rv.holders.Insert(Math.Min(toPosition, rv.holders.Count), h);
                }
                rv.Relayout();
            }
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged(positionStart, itemCount);
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
            public virtual void OnStateRestorationPolicyChanged() { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public abstract class OnFlingListener : Java.Lang.Object
        {
            public abstract bool OnFling(int velocityX, int velocityY);
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) => outRect.Set(0, 0, 0, 0);
            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
            public long AddDuration { get; set; } = 120;
            public long RemoveDuration { get; set; } = 120;
            public long MoveDuration { get; set; } = 250;
            public long ChangeDuration { get; set; } = 250;
            public virtual bool IsRunning => false;
        }

        public class RecycledViewPool : Java.Lang.Object
        {
            readonly Dictionary<int, int> maximos = new Dictionary<int, int>();
            /// <summary>
            /// The limit is only recorded, and Clear does nothing; this pool never holds views,
            /// unlike the library's pool.
            /// </summary>
            public virtual void SetMaxRecycledViews(int viewType, int max) => maximos[viewType] = max;
            public virtual void Clear() { }
        }

        public sealed class Recycler : Java.Lang.Object
        {
            internal Recycler(RecyclerView rv) { Rv = rv; }
            internal RecyclerView Rv { get; }
            /// <summary>
            /// This returns only a view already laid out at that position, or null. The library's
            /// recycler creates or binds one when needed.
            /// </summary>
            public View GetViewForPosition(int position) => Rv.FindViewHolderForAdapterPosition(position)?.ItemView;
        }

        public class State : Java.Lang.Object
        {
            readonly RecyclerView rv;
            public State() { }
            internal State(RecyclerView rv) { this.rv = rv; }
            public int ItemCount => rv?.adaptador?.ItemCount ?? 0;
            /// <summary>
            /// These flags are fixed to false in this stub; the library sets them during
            /// pre-layout, measuring and animations.
            /// </summary>
            public bool IsPreLayout => false;
            public bool IsMeasuring => false;
            public bool WillRunPredictiveAnimations() => false;
            public bool WillRunSimpleAnimations() => false;
            public bool DidStructureChange() => false;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { }
        }

        /// <summary>
        /// Children always get match-parent width and wrap-content height here, whatever the layout
        /// manager. The library asks the layout manager for these and throws when there is none.
        /// </summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
    }
}
