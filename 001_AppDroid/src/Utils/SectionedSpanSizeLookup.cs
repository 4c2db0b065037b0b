/*
 * Makes section headers from SectionedGridRecyclerViewAdapter span the full width of a
 * GridLayoutManager, while every other item takes one column. It reads SpanCount on each call, so
 * a later change to the column count is picked up.
 */
namespace App.Droid.Utils
{
    public class SectionedSpanSizeLookup : AndroidX.RecyclerView.Widget.GridLayoutManager.SpanSizeLookup
    {
        private readonly SectionedGridRecyclerViewAdapter _adapter;
        private readonly AndroidX.RecyclerView.Widget.GridLayoutManager _layoutManager;

        public SectionedSpanSizeLookup(SectionedGridRecyclerViewAdapter adapter, AndroidX.RecyclerView.Widget.GridLayoutManager layoutManager)
        {
            _adapter = adapter;
            _layoutManager = layoutManager;
        }

        public override int GetSpanSize(int position)
        {
            return _adapter.IsSectionHeader(position) ? _layoutManager.SpanCount : 1;
        }
    }
}
