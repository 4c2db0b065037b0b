/*
 * Lays out chip views in wrapped rows inside a ConstraintLayout using a Flow helper. The
 * constructor adds the Flow and pins it to the parent's start, end and top. AdicionarChip inflates
 * a chip, adds it to the layout and registers it with the Flow. RemoverTodosOsChips removes every
 * child except the Flow.
 */
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.ConstraintLayout.Helper.Widget;
using AndroidX.Core.View;
using Android.App;

namespace App.Droid.Utils
{
    public class ChipGroup
    {
        private readonly ConstraintLayout _chipGroup;
        private readonly Flow _flow;

        public ChipGroup(Activity activity, ConstraintLayout chipGroup)
        {
            _chipGroup = chipGroup;

            _flow = new Flow(activity);
            _flow.Id = ViewCompat.GenerateViewId();
            _flow.SetWrapMode(Flow.WrapAligned);
            _flow.SetHorizontalStyle(Flow.ChainSpread);
            // A width of 0 with both start and end constrained makes the Flow span the parent's
            // width, so chips wrap at that width.
            _flow.LayoutParameters = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
            // These gaps are raw pixels, unlike the chip margins, which are converted from dp.
            _flow.SetVerticalGap(8);
            _flow.SetHorizontalGap(8);

            // The flow is added first: ApplyTo only reaches children of the layout, and the clone
            // takes the flow's width and height from its layout params.
            chipGroup.AddView(_flow);
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(chipGroup);
            constraintSet.Connect(_flow.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_flow.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_flow.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            constraintSet.ApplyTo(chipGroup);
        }

        public void AdicionarChip(string text, LayoutInflater inflater)
        {
            var chipView = ChipView.MakeChip(inflater);
            chipView.Text = text;

            var displayMetrics = chipView.Chip.Context.Resources.DisplayMetrics;
            // Converts 2 dp to pixels for the current density; for example, density 3.0 gives 6
            // px.
            var spacePx = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2, displayMetrics);
            var layoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(spacePx, spacePx, spacePx, spacePx);

            chipView.Chip.LayoutParameters = layoutParams;
            // The chip must be a child of the layout and also registered with the Flow. The Flow
            // positions only the views it references by ID, which MakeChip assigns.
            _chipGroup.AddView(chipView.Chip);
            _flow.AddView(chipView.Chip);
        }

        public void RemoverTodosOsChips()
        {
            // Walks backward so that removing a child does not shift the indices still to be
            // visited. The Flow itself is kept for later chips.
            for(int i = _chipGroup.ChildCount - 1; i >= 0; i--)
            {
                var childView = _chipGroup.GetChildAt(i);
                if (!(childView is Flow))
                {
                    _chipGroup.RemoveView(childView);
                }
            }
        }
    }
}
