// Stand-in for Google.Android.Material.Divider.MaterialDividerItemDecoration (material): a RecyclerView decoration that
// leaves room for a divider of the given thickness after each item.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Google.Android.Material.Divider
{
    public class MaterialDividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public MaterialDividerItemDecoration(Context context, int orientation)
        {
            Orientation = orientation;
            DividerThickness = (int)Math.Round(global::Android.Host.Recursos.Densidade);
        }

        public int Orientation { get; set; }
        public int DividerThickness { get; set; }
        public int DividerColor { get; set; }
        public int DividerInsetStart { get; set; }
        public int DividerInsetEnd { get; set; }
        public bool LastItemDecorated { get; set; } = true;

        /// <summary>
        /// Only reserves room after each item and ignores LastItemDecorated; nothing is drawn,
        /// unlike the library, which paints the divider.
        /// </summary>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (Orientation == Vertical) outRect.Set(0, 0, 0, DividerThickness);
            else outRect.Set(0, 0, DividerThickness, 0);
        }
    }
}
