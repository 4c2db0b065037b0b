// Stand-in for Android.Widget.AbsListView (Mono.Android): the list base of ListView; tells its scroll listener which
// items are shown after each layout pass, and keeps the checked items of its choice mode.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IOnScrollListener _rolagem;
        readonly HashSet<int> _marcados = new HashSet<int>();

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public virtual bool FastScrollEnabled { get; set; }
        public virtual bool FastScrollAlwaysVisible { get; set; }
        public virtual bool SmoothScrollbarEnabled { get; set; } = true;
        public virtual bool TextFilterEnabled { get; set; }
        public virtual ChoiceMode ChoiceMode { get; set; }

        public void SetOnScrollListener(IOnScrollListener l)
        {
            _rolagem = l;
            InformarRolagem();
        }

        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        void InformarRolagem()
        {
            // Unlike Android, which passes the number of child views as the visible count and the
            // adapter's item count as the total, this stub passes ChildCount minus the first
            // position and ChildCount, since every item is a child here: with 10 items and the
            // first at 3, that gives 3, 7 and 10.
            int primeira = FirstVisiblePosition, visiveis = ChildCount - primeira, total = ChildCount;
            _rolagem?.OnScroll(this, primeira, visiveis, total);
            Scroll?.Invoke(this, new ScrollEventArgs(this, primeira, visiveis, total));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            InformarRolagem();
        }

        /// <summary>The device scrolls the list to show the item at position first.</summary>
        public virtual void SmoothScrollToPosition(int position) => MostrarAPartirDe(position);

        internal void MostrarAPartirDe(int position)
        {
            int anterior = FirstVisiblePosition;
            // The stub jumps at once, puts the target first, clamps it to 0..ChildCount-1 and
            // reports only Idle, whereas Android animates the scroll.
            FirstVisiblePosition = Math.Max(0, Math.Min(position, ChildCount - 1));
            if (anterior != FirstVisiblePosition)
            {
                _rolagem?.OnScrollStateChanged(this, ScrollState.Idle);
                ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
                InformarRolagem();
            }
        }

        public virtual void SetItemChecked(int position, bool value)
        {
            // Android ignores SetItemChecked while ChoiceMode is None, but this stub still records
            // the position.
            if (ChoiceMode == ChoiceMode.Single && value) _marcados.Clear();
            if (value) _marcados.Add(position); else _marcados.Remove(position);
            if (GetChildAt(position) is ICheckable c) c.Checked = value;
        }

        public bool IsItemChecked(int position) => _marcados.Contains(position);
        public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && _marcados.Count == 1 ? new List<int>(_marcados)[0] : InvalidPosition;
        public int CheckedItemCount => _marcados.Count;
        public void ClearChoices() => _marcados.Clear();

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            else if (ChoiceMode == ChoiceMode.Multiple) SetItemChecked(position, !IsItemChecked(position));
            return base.PerformItemClick(view, position, id);
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }
}
