// Stand-in for Android.Widget.AutoCompleteTextView (Mono.Android): filters its adapter as the text is typed (from
// Threshold characters on), shows the matching items in its drop-down list (ListaSuspensa) while focused, and on
// completion (a tap on an item, or ListSelection + PerformCompletion) puts the item's text in and raises ItemClick.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    /// <summary>
    /// Unlike Android, the drop-down is a plain ListView that ShowDropDown creates and flags as
    /// showing, with no popup window, so the DropDown size, anchor and offset properties and the
    /// completion hint are only stored; ItemSelected and NothingSelected are never raised here,
    /// while Android raises them as the selection in the list moves.
    /// </summary>
    public class AutoCompleteTextView : EditText, Filter.IFilterListener
    {
        IListAdapter _adaptador;
        Filter _filtro;
        ListView _lista;
        bool _bloquearCompletar;
        bool _podeAtualizarPopup = true;
        int _limiar = 2;

        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<AdapterView.NothingSelectedEventArgs> NothingSelected;
        public event EventHandler DismissEvent;

        public AdapterView.IOnItemClickListener OnItemClickListener { get; set; }
        public AdapterView.IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public virtual IListAdapter Adapter
        {
            get => _adaptador;
            set
            {
                _adaptador = value;
                _filtro = (value as IFilterable)?.Filter;
                if (_lista != null) _lista.Adapter = value;
            }
        }

        public void SetAdapter<T>(T adapter) where T : IListAdapter, IFilterable => Adapter = adapter;

        public Filter Filter => _filtro;

        public int Threshold
        {
            get => _limiar;
            set => _limiar = value <= 0 ? 1 : value;
        }

        public int DropDownHeight { get; set; } = ViewGroup.LayoutParams.WrapContent;
        public int DropDownWidth { get; set; } = ViewGroup.LayoutParams.WrapContent;
        public int DropDownAnchor { get; set; } = NoId;
        public int DropDownHorizontalOffset { get; set; }
        public int DropDownVerticalOffset { get; set; }
        public bool DropDownAlwaysVisible { get; set; }
        public ICharSequence CompletionHintFormatted { get; set; }
        public IValidator Validator { get; set; }

        /// <summary>The drop-down list: a view for every matching item while IsPopupShowing.</summary>
        public ListView ListaSuspensa => _lista;
        public bool IsPopupShowing { get; private set; }
        public int ListSelection { get; set; } = AdapterView.InvalidPosition;
        public void ClearListSelection() => ListSelection = AdapterView.InvalidPosition;

        public virtual bool EnoughToFilter() => Length() >= _limiar;

        protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            base.OnTextChanged(text, start, lengthBefore, lengthAfter);
            if (_bloquearCompletar || _filtro == null && _adaptador == null) return;
            if (EnoughToFilter())
            {
                if (_filtro != null)
                {
                    _podeAtualizarPopup = true;
                    PerformFiltering(text, 0);
                }
            }
            else
            {
                if (!DropDownAlwaysVisible) DismissDropDown();
                _filtro?.InvokeFilter((ICharSequence)null);
            }
        }

        protected virtual void PerformFiltering(ICharSequence text, int keyCode) => _filtro.InvokeFilter(text, this);

        public virtual void OnFilterComplete(int count)
        {
            if (Visibility == ViewStates.Gone) return;
            if ((count > 0 || DropDownAlwaysVisible) && EnoughToFilter())
            {
                if (HasFocus && _podeAtualizarPopup) ShowDropDown();
            }
            else if (!DropDownAlwaysVisible && IsPopupShowing)
            {
                DismissDropDown();
                _podeAtualizarPopup = true;
            }
        }

        public virtual void ShowDropDown()
        {
            if (_lista == null)
            {
                _lista = new ListView(Context);
                _lista.ItemClick += (s, e) => Completar(e.View, e.Position, e.Id);
            }
            if (_lista.Adapter != _adaptador) _lista.Adapter = _adaptador;
            IsPopupShowing = true;
        }

        public virtual void DismissDropDown()
        {
            if (!IsPopupShowing) return;
            IsPopupShowing = false;
            ListSelection = AdapterView.InvalidPosition;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void PerformCompletion() => Completar(null, ListSelection, AdapterView.InvalidRowId);

        void Completar(View view, int posicao, long id)
        {
            if (IsPopupShowing && _adaptador != null && posicao >= 0 && posicao < _adaptador.Count)
            {
                var item = _adaptador.GetItem(posicao);
                _bloquearCompletar = true;
                try { ReplaceText(ConvertSelectionToStringFormatted(item)); }
                finally { _bloquearCompletar = false; }
                view ??= _lista?.GetChildAt(posicao);
                if (id == AdapterView.InvalidRowId) id = _adaptador.GetItemId(posicao);
                OnItemClickListener?.OnItemClick(_lista, view, posicao, id);
                ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(_lista, view, posicao, id));
            }
            if (!DropDownAlwaysVisible) DismissDropDown();
        }

        protected virtual ICharSequence ConvertSelectionToStringFormatted(Java.Lang.Object selectedItem)
            => _filtro != null ? _filtro.ConvertResultToStringFormatted(selectedItem) : new Java.Lang.String(selectedItem?.ToString() ?? "");

        protected virtual void ReplaceText(ICharSequence text)
        {
            SetText(text, BufferType.Normal);
            SetSelection(Length());
        }

        public void SetText(ICharSequence text, bool filter)
        {
            if (filter) { SetText(text); return; }
            _bloquearCompletar = true;
            try { SetText(text); }
            finally { _bloquearCompletar = false; }
        }

        public void SetText(string text, bool filter) => SetText(new Java.Lang.String(text ?? ""), filter);

        /// <summary>
        /// Validator is never consulted here, and the list is dismissed even with
        /// DropDownAlwaysVisible, whereas Android runs the validator on focus loss and keeps an
        /// always-visible list.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            if (!gainFocus) DismissDropDown();
        }

        public interface IValidator : IJavaObject
        {
            bool IsValid(ICharSequence text);
            ICharSequence FixText(ICharSequence invalidText);
        }
    }
}
