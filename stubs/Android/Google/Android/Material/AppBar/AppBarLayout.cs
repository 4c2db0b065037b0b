// Stand-in for Google.Android.Material.AppBar.AppBarLayout (material): a vertical LinearLayout for the top bar that is
// expanded or collapsed (SetExpanded) and tells its offset listeners the new offset.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        readonly List<IOnOffsetChangedListener> _ouvintes = new List<IOnOffsetChangedListener>();
        int _deslocamento;

        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AppBarLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Orientation = global::Android.Widget.Orientation.Vertical; }

        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        public bool Expanded => _deslocamento == 0;
        /// <summary>
        /// Uses the whole layout height, whereas the material library adds up the heights of
        /// children that have scroll flags.
        /// </summary>
        public int TotalScrollRange => Height;
        public bool LiftOnScroll { get; set; }
        public bool Lifted { get; set; }

        public void SetExpanded(bool expanded) => SetExpanded(expanded, true);
        /// <summary>
        /// The animate argument is ignored: the offset changes at once and listeners get only the
        /// final value, while the material library can animate through intermediate offsets.
        /// </summary>
        public void SetExpanded(bool expanded, bool animate)
        {
            int novo = expanded ? 0 : -TotalScrollRange;
            if (novo == _deslocamento && expanded == Expanded) return;
            _deslocamento = novo;
            foreach (var o in _ouvintes.ToArray()) o.OnOffsetChanged(this, novo);
            OffsetChanged?.Invoke(this, new OffsetChangedEventArgs(this, novo));
        }

        public void AddOnOffsetChangedListener(IOnOffsetChangedListener listener)
        {
            if (listener != null && !_ouvintes.Contains(listener)) _ouvintes.Add(listener);
        }
        public void RemoveOnOffsetChangedListener(IOnOffsetChangedListener listener) => _ouvintes.Remove(listener);

        public interface IOnOffsetChangedListener : IJavaObject
        {
            void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset);
        }

        public class OffsetChangedEventArgs : EventArgs
        {
            public OffsetChangedEventArgs(AppBarLayout appBarLayout, int verticalOffset) { AppBarLayout = appBarLayout; VerticalOffset = verticalOffset; }
            public AppBarLayout AppBarLayout { get; }
            public int VerticalOffset { get; }
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public const int ScrollFlagNoScroll = 0;
            public const int ScrollFlagScroll = 1;
            public const int ScrollFlagExitUntilCollapsed = 2;
            public const int ScrollFlagEnterAlways = 4;
            public const int ScrollFlagEnterAlwaysCollapsed = 8;
            public const int ScrollFlagSnap = 16;

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { }

            /// <summary>
            /// Only stored; nothing here reads it, so scroll flags change neither the scroll range
            /// nor any scrolling.
            /// </summary>
            public int ScrollFlags { get; set; }
        }

        /// <summary>The behavior of the scrolling view under an AppBarLayout (app:layout_behavior="@string/appbar_scrolling_view_behavior").</summary>
        public class ScrollingViewBehavior : CoordinatorLayout.Behavior
        {
            /// <summary>
            /// Adds no layout of its own, unlike the material behavior, which places the view below
            /// the AppBarLayout and moves it as the bar scrolls.
            /// </summary>
            public ScrollingViewBehavior() { }
            public ScrollingViewBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }
    }
}
