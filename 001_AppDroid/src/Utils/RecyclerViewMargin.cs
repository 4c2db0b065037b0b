/*
 * Sets per-item spacing in a sectioned grid: section headers get only 20 px below them, other
 * items get each side of the given margin rect.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils
{
    public class RecyclerViewMargin : RecyclerView.ItemDecoration
    {
        private readonly Rect _margin;
        private readonly SectionedGridRecyclerViewAdapter _adapter;

        public RecyclerViewMargin(Rect margin, SectionedGridRecyclerViewAdapter adapter)
        {
            _margin = margin;
            _adapter = adapter;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // Positions come from the layout, so the adapter's header check uses the same indexing
            // as the rows on screen.
            var position = parent.GetChildLayoutPosition(view);
            if (_adapter.IsSectionHeader(position))
            {
                outRect.Top = 0;
                outRect.Right = 0;
                outRect.Bottom = 20;
                outRect.Left = 0;
            }
            else
            {
                outRect.Left = _margin.Left;
                outRect.Right = _margin.Right;
                outRect.Top = _margin.Top;
                outRect.Bottom = _margin.Bottom;
            }
        }
    }
}
