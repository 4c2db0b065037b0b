// Stand-in for AndroidX.ConstraintLayout.Widget.ConstraintSet (androidx.constraintlayout): the constraints of a
// ConstraintLayout's children by id: cloned from a layout, changed with Connect/Clear, applied back with ApplyTo.
using System.Collections.Generic;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;
        public const int Unset = -1;
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Baseline = 5;
        public const int Start = 6;
        public const int End = 7;
        public const int MatchConstraint = 0;
        public const int WrapContent = -2;

        readonly Dictionary<int, ConstraintLayout.LayoutParams> restricoes = new Dictionary<int, ConstraintLayout.LayoutParams>();

        ConstraintLayout.LayoutParams De(int id)
        {
            if (!restricoes.TryGetValue(id, out var lp))
                restricoes[id] = lp = new ConstraintLayout.LayoutParams(WrapContent, WrapContent);
            return lp;
        }

        public void Clone(ConstraintLayout constraintLayout)
        {
            restricoes.Clear();
            for (int i = 0; i < constraintLayout.ChildCount; i++)
            {
                var filho = constraintLayout.GetChildAt(i);
                // Children without an id are skipped here; the real ConstraintSet throws for them
                // by default.
                if (filho.Id == View.NoId) continue;
                var copia = new ConstraintLayout.LayoutParams(filho.LayoutParameters ?? new ConstraintLayout.LayoutParams(WrapContent, WrapContent));
                restricoes[filho.Id] = copia;
            }
        }

        public void Clone(ConstraintSet set)
        {
            restricoes.Clear();
            foreach (var par in set.restricoes) restricoes[par.Key] = new ConstraintLayout.LayoutParams(par.Value);
        }

        public void Connect(int startID, int startSide, int endID, int endSide) => Connect(startID, startSide, endID, endSide, 0);

        public void Connect(int startID, int startSide, int endID, int endSide, int margin)
        {
            var lp = De(startID);
            switch (startSide)
            {
                // Here each side sets one anchor and keeps the opposite one, an unmatched end side
                // counts as the other edge, and Start/End margins land on Left/Right. The real
                // ConstraintSet clears the opposite anchor, keeps start/end margins apart and
                // throws on a mismatched end side.
                case Left: if (endSide == Left) lp.LeftToLeft = endID; else lp.LeftToRight = endID; lp.LeftMargin = margin; break;
                case Right: if (endSide == Left) lp.RightToLeft = endID; else lp.RightToRight = endID; lp.RightMargin = margin; break;
                case Top: if (endSide == Top) lp.TopToTop = endID; else lp.TopToBottom = endID; lp.TopMargin = margin; break;
                case Bottom: if (endSide == Top) lp.BottomToTop = endID; else lp.BottomToBottom = endID; lp.BottomMargin = margin; break;
                case Start: if (endSide == Start) lp.StartToStart = endID; else lp.StartToEnd = endID; lp.LeftMargin = margin; break;
                case End: if (endSide == Start) lp.EndToStart = endID; else lp.EndToEnd = endID; lp.RightMargin = margin; break;
                case Baseline: lp.BaselineToBaseline = endID; break;
            }
        }

        public void Clear(int viewId) => restricoes.Remove(viewId);
        public void ConstrainWidth(int viewId, int width) => De(viewId).Width = width;
        public void ConstrainHeight(int viewId, int height) => De(viewId).Height = height;

        /// <summary>Gives each child of the layout that has constraints here a copy of them.</summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            for (int i = 0; i < constraintLayout.ChildCount; i++)
            {
                var filho = constraintLayout.GetChildAt(i);
                if (!restricoes.TryGetValue(filho.Id, out var lp)) continue;
                var novo = new ConstraintLayout.LayoutParams(lp);
                filho.LayoutParameters = novo;
            }
            constraintLayout.RequestLayout();
        }
    }
}
