/*
 * Draws a horizontal divider drawable under each visible RecyclerView item except the last,
 * spanning the width inside the list's left and right padding. The drawable comes either from the
 * caller or from the divider resource.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils
{
    public class DividerItemDecorator : RecyclerView.ItemDecoration
    {
        private readonly Drawable _divider;

        public DividerItemDecorator(Drawable divider)
        {
            _divider = divider;
        }

        public DividerItemDecorator(Context context)
        {
            _divider = ContextCompat.GetDrawable(context, Resource.Drawable.divider);
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;

            int childCount = parent.ChildCount;
            // The bound childCount - 2 skips the last visible child. With 5 children, dividers go
            // under indexes 0 to 3, and with 0 or 1 child nothing is drawn.
            for (int i = 0; i <= childCount - 2; i++)
            {
                View child = parent.GetChildAt(i);
                var parameters = (RecyclerView.LayoutParams)child.LayoutParameters;

                // The divider starts just below the child's bottom margin and is as tall as the
                // drawable's intrinsic height.
                int top = child.Bottom + parameters.BottomMargin;
                int bottom = top + _divider.IntrinsicHeight;

                _divider.SetBounds(left, top, right, bottom);
                _divider.Draw(c);
            }
        }
    }
}
