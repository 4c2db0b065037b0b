// Stand-in for AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager / LinearLayoutManager / GridLayoutManager
// (androidx.recyclerview): lays every item of the adapter out as a child, in order; with all items laid out, the first
// visible position is 0 and the last is the last item.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            internal RecyclerView RecyclerView { get; set; }

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public int Width => RecyclerView?.Width ?? 0;
            public int Height => RecyclerView?.Height ?? 0;
            public bool IsAttachedToWindow => RecyclerView != null;
            public bool AutoMeasureEnabled { get; set; } = true;
            public bool ItemPrefetchEnabled { get; set; } = true;

            public virtual bool SupportsPredictiveItemAnimations() => false;
            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;

            /// <summary>
            /// The base layout manager here lays out every adapter item through the RecyclerView;
            /// in the library this base method only logs that it must be overridden and lays out
            /// nothing.
            /// </summary>
            public virtual void OnLayoutChildren(Recycler recycler, State state) => (recycler?.Rv ?? RecyclerView)?.DisporItens();

            public virtual void ScrollToPosition(int position) { }
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) => ScrollToPosition(position);
            public virtual View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public int GetPosition(View view) => RecyclerView?.GetChildLayoutPosition(view) ?? NoPosition;
            public void RequestLayout() => RecyclerView?.Relayout();

            public abstract LayoutParams GenerateDefaultLayoutParams();

            public virtual Android.OS.IParcelable OnSaveInstanceState() => null;
            public virtual void OnRestoreInstanceState(Android.OS.IParcelable state) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = RecyclerView.Horizontal;
        public const int Vertical = RecyclerView.Vertical;
        public const int InvalidOffset = int.MinValue;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        /// <summary>
        /// The attributes are ignored in this stub, so it is always vertical and not reversed; the
        /// library reads orientation, reverseLayout and stackFromEnd from them.
        /// </summary>
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public int InitialPrefetchItemCount { get; set; } = 2;

        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;

        /// <summary>
        /// These positions ignore scrolling and view size in this stub: with 5 items laid out, the
        /// first is 0 and the last is 4, while the library reports the children actually on screen.
        /// </summary>
        int Primeiro => ItemCount > 0 && ChildCount > 0 ? 0 : RecyclerView.NoPosition;
        int Ultimo => ItemCount > 0 && ChildCount > 0 ? Math.Min(ItemCount, ChildCount) - 1 : RecyclerView.NoPosition;

        public int FindFirstVisibleItemPosition() => Primeiro;
        public int FindFirstCompletelyVisibleItemPosition() => Primeiro;
        public int FindLastVisibleItemPosition() => Ultimo;
        public int FindLastCompletelyVisibleItemPosition() => Ultimo;

        /// <summary>The position last scrolled to (kept and given back across a saved state).</summary>
        public int PosicaoRolada { get; private set; } = RecyclerView.NoPosition;

        /// <summary>
        /// This stub only records the position, and nothing moves; the library scrolls to it on the
        /// next layout.
        /// </summary>
        public override void ScrollToPosition(int position) => PosicaoRolada = position;
        public virtual void ScrollToPositionWithOffset(int position, int offset) => ScrollToPosition(position);

        public override Android.OS.IParcelable OnSaveInstanceState() => new SavedState { Posicao = PosicaoRolada };

        public override void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            if (state is SavedState salvo) PosicaoRolada = salvo.Posicao;
        }

        public class SavedState : Java.Lang.Object, Android.OS.IParcelable
        {
            internal int Posicao { get; set; } = RecyclerView.NoPosition;
        }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Horizontal
                ? new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent)
                : new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public const int DefaultSpanCount = -1;

        SpanSizeLookup pesquisa = new DefaultSpanSizeLookup();

        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        /// <summary>
        /// This stub always uses one span and ignores spanCount in the attributes, which the
        /// library reads. No code here places items in spans.
        /// </summary>
        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { SpanCount = 1; }
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SpanCount { get; set; }

        public SpanSizeLookup GetSpanSizeLookup() => pesquisa;
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => pesquisa = spanSizeLookup ?? new DefaultSpanSizeLookup();

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
            public virtual int GetSpanIndex(int position, int spanCount)
            {
                int indice = 0;
                for (int i = 0; i < position; i++)
                {
                    indice += GetSpanSize(i);
                    if (indice == spanCount) indice = 0;
                    else if (indice > spanCount) indice = GetSpanSize(i);
                }
                return indice + GetSpanSize(position) > spanCount ? 0 : indice;
            }
            public bool SpanIndexCacheEnabled { get; set; }
        }

        public sealed class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize(int position) => 1;
        }
    }
}
