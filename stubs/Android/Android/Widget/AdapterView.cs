// Stand-in for Android.Widget.AdapterView (Mono.Android): binds a view for every item of its adapter as its children
// (when the adapter is set or notified), keeps the selection and raises ItemClick / ItemSelected / NothingSelected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;
        public const int ItemViewTypeIgnore = -1;
        public const int ItemViewTypeHeaderOrFooter = -2;

        IAdapter _adaptador;
        Observador _observador;
        readonly List<View> _itens = new List<View>();
        int _selecionada = InvalidPosition;
        int _notificada = InvalidPosition;
        bool _verificacaoPendente;
        View _vazia;

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected abstract Java.Lang.Object RawAdapter { get; set; }

        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        internal IAdapter Adaptador => _adaptador;
        public virtual int Count => _adaptador?.Count ?? 0;
        internal virtual int Cabecalhos => 0;

        // Hooks the adapter's notifications and binds a view for every item.
        internal void DefinirAdaptador(IAdapter adaptador)
        {
            if (_adaptador != null && _observador != null) _adaptador.UnregisterDataSetObserver(_observador);
            _adaptador = adaptador;
            if (_adaptador != null) _adaptador.RegisterDataSetObserver(_observador ??= new Observador(this));
            Repovoar();
        }

        /// <summary>
        /// Unlike Android lists, which create views only for the visible rows and reuse them, this
        /// stub binds a child view for every item on each change.
        /// </summary>
        internal virtual void Repovoar()
        {
            foreach (var v in _itens)
                if (v.Parent == this) RemoveView(v);
            _itens.Clear();
            int n = Count;
            int inicio = Cabecalhos;
            for (int i = 0; i < n; i++)
            {
                var v = CriarViewDoItem(i);
                if (v == null) continue;
                _itens.Add(v);
                AddView(v, inicio + i);
            }
            // Android also hides the AdapterView itself while the empty view shows, but this stub
            // only toggles the empty view.
            if (_vazia != null) _vazia.Visibility = n == 0 ? ViewStates.Visible : ViewStates.Gone;
            AjustarSelecao(n);
            RequestLayout();
        }

        /// <summary>
        /// convertView is always null here, so adapters never get a view to reuse, unlike on
        /// Android.
        /// </summary>
        internal virtual View CriarViewDoItem(int posicao) => _adaptador.GetView(posicao, null, this);

        internal void ReiniciarNotificacao() => _notificada = InvalidPosition;

        internal virtual void AjustarSelecao(int n)
        {
            if (_selecionada >= n) DefinirSelecao(n - 1);
        }

        /// <summary>The item views bound from the adapter, in item order.</summary>
        public IReadOnlyList<View> ViewsDosItens => _itens;

        public View EmptyView
        {
            get => _vazia;
            set
            {
                _vazia = value;
                if (_vazia != null) _vazia.Visibility = Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public virtual Java.Lang.Object GetItemAtPosition(int position)
        {
            int i = position - Cabecalhos;
            return _adaptador == null || i < 0 || i >= _adaptador.Count ? null : _adaptador.GetItem(i);
        }

        public virtual long GetItemIdAtPosition(int position)
        {
            int i = position - Cabecalhos;
            return _adaptador == null || i < 0 || i >= _adaptador.Count ? InvalidRowId : _adaptador.GetItemId(i);
        }

        public virtual int GetPositionForView(View view)
        {
            for (View v = view; v != null; v = v.Parent as View)
            {
                // Android adds the first visible position to the child index, but this stub
                // returns the child index alone.
                if (v.Parent == this) return IndexOfChild(v);
            }
            return InvalidPosition;
        }

        public virtual int FirstVisiblePosition { get; internal set; }
        /// <summary>
        /// Android gives the first visible position plus ChildCount minus one, but this stub
        /// ignores FirstVisiblePosition.
        /// </summary>
        public virtual int LastVisiblePosition => ChildCount - 1;

        /// <summary>
        /// Android looks up the child at the selection minus the first visible position, but this
        /// stub uses the selection directly as the child index.
        /// </summary>
        public virtual View SelectedView => _selecionada < 0 ? null : GetChildAt(_selecionada);
        public virtual int SelectedItemPosition => _selecionada;
        public virtual long SelectedItemId => GetItemIdAtPosition(_selecionada);
        public virtual Java.Lang.Object SelectedItem => _selecionada < 0 ? null : GetItemAtPosition(_selecionada);

        public abstract void SetSelection(int position);

        // Records the selection; the listeners hear of it on the UI loop, once, when it differs from the last one told
        // (as Android does on its next layout pass).
        internal void DefinirSelecao(int posicao)
        {
            _selecionada = posicao;
            if (_verificacaoPendente) return;
            _verificacaoPendente = true;
            Post(() =>
            {
                _verificacaoPendente = false;
                if (_selecionada == _notificada) return;
                _notificada = _selecionada;
                if (_selecionada >= 0) NotificarSelecao();
                else NotificarNadaSelecionado();
            });
        }

        void NotificarSelecao()
        {
            var view = SelectedView;
            long id = SelectedItemId;
            OnItemSelectedListener?.OnItemSelected(this, view, _selecionada, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, _selecionada, id));
        }

        void NotificarNadaSelecionado()
        {
            OnItemSelectedListener?.OnNothingSelected(this);
            NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        /// <summary>The device taps an item: calls the item click listener and ItemClick handlers; true when one was there.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool tratado = false;
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); tratado = true; }
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); tratado = true; }
            return tratado;
        }

        /// <summary>The device long-presses an item.</summary>
        public virtual bool PerformItemLongClick(View view, int position, long id)
        {
            bool tratado = false;
            if (OnItemLongClickListener != null) tratado = OnItemLongClickListener.OnItemLongClick(this, view, position, id);
            if (ItemLongClick != null)
            {
                var args = new ItemLongClickEventArgs(true, this, view, position, id);
                ItemLongClick(this, args);
                tratado |= args.Handled;
            }
            return tratado;
        }

        sealed class Observador : DataSetObserver
        {
            readonly AdapterView _view;
            public Observador(AdapterView view) { _view = view; }
            public override void OnChanged() => _view.Repovoar();
            public override void OnInvalidated() => _view.Repovoar();
        }

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemLongClickListener : IJavaObject
        {
            bool OnItemLongClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled; Parent = parent; View = view; Position = position; Id = id;
            }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public virtual T Adapter
        {
            get => Adaptador as T;
            set => DefinirAdaptador(value);
        }

        protected override Java.Lang.Object RawAdapter
        {
            get => Adaptador as Java.Lang.Object;
            set => Adapter = value as T;
        }
    }
}
