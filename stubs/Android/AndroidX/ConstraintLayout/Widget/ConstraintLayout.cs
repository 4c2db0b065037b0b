// Stand-in for AndroidX.ConstraintLayout.Widget.ConstraintLayout (androidx.constraintlayout): a group whose children keep
// their constraints (to the parent or to siblings by id) in their LayoutParams.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int MaxWidth { get; set; } = int.MaxValue;
        public int MaxHeight { get; set; } = int.MaxValue;
        public int MinWidth { get; set; }
        public int MinHeight { get; set; }

        /// <summary>
        /// This searches the whole subtree through FindViewById; the real GetViewById looks only
        /// among direct children.
        /// </summary>
        public View GetViewById(int id) => FindViewById(id);

        public new class LayoutParams : MarginLayoutParams
        {
            public const int Parent = 0;
            public const int Unset = -1;
            public const int MatchConstraint = 0;

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams c) CopiarRestricoes(c);
            }
            /// <summary>
            /// Only the thirteen edge anchors are read from XML. Bias, dimension ratio, chain and
            /// size attributes keep their defaults, whereas the real LayoutParams reads them too.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                LeftToLeft = Ref(attrs, "layout_constraintLeft_toLeftOf");
                LeftToRight = Ref(attrs, "layout_constraintLeft_toRightOf");
                RightToLeft = Ref(attrs, "layout_constraintRight_toLeftOf");
                RightToRight = Ref(attrs, "layout_constraintRight_toRightOf");
                TopToTop = Ref(attrs, "layout_constraintTop_toTopOf");
                TopToBottom = Ref(attrs, "layout_constraintTop_toBottomOf");
                BottomToTop = Ref(attrs, "layout_constraintBottom_toTopOf");
                BottomToBottom = Ref(attrs, "layout_constraintBottom_toBottomOf");
                StartToStart = Ref(attrs, "layout_constraintStart_toStartOf");
                StartToEnd = Ref(attrs, "layout_constraintStart_toEndOf");
                EndToStart = Ref(attrs, "layout_constraintEnd_toStartOf");
                EndToEnd = Ref(attrs, "layout_constraintEnd_toEndOf");
                BaselineToBaseline = Ref(attrs, "layout_constraintBaseline_toBaselineOf");
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int LeftToLeft { get; set; } = Unset;
            public int LeftToRight { get; set; } = Unset;
            public int RightToLeft { get; set; } = Unset;
            public int RightToRight { get; set; } = Unset;
            public int TopToTop { get; set; } = Unset;
            public int TopToBottom { get; set; } = Unset;
            public int BottomToTop { get; set; } = Unset;
            public int BottomToBottom { get; set; } = Unset;
            public int StartToStart { get; set; } = Unset;
            public int StartToEnd { get; set; } = Unset;
            public int EndToStart { get; set; } = Unset;
            public int EndToEnd { get; set; } = Unset;
            public int BaselineToBaseline { get; set; } = Unset;
            public float HorizontalBias { get; set; } = 0.5f;
            public float VerticalBias { get; set; } = 0.5f;
            public string DimensionRatio { get; set; }

            internal void CopiarRestricoes(LayoutParams c)
            {
                LeftToLeft = c.LeftToLeft; LeftToRight = c.LeftToRight; RightToLeft = c.RightToLeft; RightToRight = c.RightToRight;
                TopToTop = c.TopToTop; TopToBottom = c.TopToBottom; BottomToTop = c.BottomToTop; BottomToBottom = c.BottomToBottom;
                StartToStart = c.StartToStart; StartToEnd = c.StartToEnd; EndToStart = c.EndToStart; EndToEnd = c.EndToEnd;
                BaselineToBaseline = c.BaselineToBaseline; HorizontalBias = c.HorizontalBias; VerticalBias = c.VerticalBias;
                DimensionRatio = c.DimensionRatio;
            }

            // "parent" -> Parent, "@id/x" / "@+id/x" -> the id, nothing -> Unset.
            static int Ref(IAttributeSet attrs, string nome)
            {
                var v = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, nome);
                if (string.IsNullOrEmpty(v)) return Unset;
                return v == "parent" ? Parent : AtributosXml.IdDe(v);
            }
        }
    }
}
