// Stand-in for Android.Widget.RelativeLayout (Mono.Android): keeps each child's rules (align parent, below, ...) in
// its LayoutParams; the console device lays the children out one under the other.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class RelativeLayout : ViewGroup
    {
        public const int True = -1;

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        /// <summary>
        /// An empty body here; Android keeps the id so that view is left out of the gravity.
        /// </summary>
        public void SetIgnoreGravity(int viewId) { }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly int[] _regras = new int[22];

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            /// <summary>
            /// layout_alignWithParentIfMissing is not read into AlignWithParent here, unlike
            /// Android.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs == null) return;
                foreach (LayoutRules regra in Enum.GetValues(typeof(LayoutRules)))
                {
                    if (!Nomes.TryGetValue(regra, out var nome)) continue;
                    var v = attrs.GetAttributeValue(LayoutInflater.NamespaceAndroid, nome);
                    if (string.IsNullOrEmpty(v)) continue;
                    if (v == "true") _regras[(int)regra] = True;
                    else if (v.StartsWith("@")) _regras[(int)regra] = AtributosXml.IdDe(v);
                }
            }
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { }
            /// <summary>
            /// AlignWithParent is not copied here, unlike Android, which copies it along with the
            /// rules.
            /// </summary>
            public LayoutParams(LayoutParams source) : base(source) { Array.Copy(source._regras, _regras, _regras.Length); }

            public bool AlignWithParent { get; set; }

            public void AddRule(LayoutRules verb) => _regras[(int)verb] = True;
            public void AddRule(LayoutRules verb, int subject) => _regras[(int)verb] = subject;
            public void RemoveRule(LayoutRules verb) => _regras[(int)verb] = 0;
            public int GetRule(LayoutRules verb) => _regras[(int)verb];
            /// <summary>
            /// Returns a copy, so changes to it don't reach these params; Android returns the live
            /// array.
            /// </summary>
            public int[] GetRules() => (int[])_regras.Clone();

            static readonly Dictionary<LayoutRules, string> Nomes = new Dictionary<LayoutRules, string>
            {
                [LayoutRules.LeftOf] = "layout_toLeftOf", [LayoutRules.RightOf] = "layout_toRightOf", [LayoutRules.Above] = "layout_above",
                [LayoutRules.Below] = "layout_below", [LayoutRules.AlignBaseline] = "layout_alignBaseline", [LayoutRules.AlignLeft] = "layout_alignLeft",
                [LayoutRules.AlignTop] = "layout_alignTop", [LayoutRules.AlignRight] = "layout_alignRight", [LayoutRules.AlignBottom] = "layout_alignBottom",
                [LayoutRules.AlignParentLeft] = "layout_alignParentLeft", [LayoutRules.AlignParentTop] = "layout_alignParentTop",
                [LayoutRules.AlignParentRight] = "layout_alignParentRight", [LayoutRules.AlignParentBottom] = "layout_alignParentBottom",
                [LayoutRules.CenterInParent] = "layout_centerInParent", [LayoutRules.CenterHorizontal] = "layout_centerHorizontal",
                [LayoutRules.CenterVertical] = "layout_centerVertical", [LayoutRules.StartOf] = "layout_toStartOf", [LayoutRules.EndOf] = "layout_toEndOf",
                [LayoutRules.AlignStart] = "layout_alignStart", [LayoutRules.AlignEnd] = "layout_alignEnd",
                [LayoutRules.AlignParentStart] = "layout_alignParentStart", [LayoutRules.AlignParentEnd] = "layout_alignParentEnd",
            };
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
        AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
        CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18,
        AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21
    }
}
