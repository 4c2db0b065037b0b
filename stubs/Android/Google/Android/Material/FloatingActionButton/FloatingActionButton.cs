// Stand-in for Google.Android.Material.FloatingActionButton.FloatingActionButton (material): an ImageButton that
// Show() / Hide() make visible or gone.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public const int SizeAuto = -1;
        public const int SizeNormal = 0;
        public const int SizeMini = 1;

        protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ColorStateList SupportBackgroundTintList { get; set; }
        public ColorStateList SupportImageTintList { get; set; }
        public int Size { get; set; } = SizeAuto;
        public int CustomSize { get; set; }
        public float CompatElevation { get; set; }
        public bool UseCompatPadding { get; set; }
        public bool Expanded { get; set; }

        /// <summary>
        /// Show and Hide switch visibility at once with no animation, and their listener overloads
        /// call back even when the button is already in that state, where the library skips the
        /// call.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;
        public void Show(OnVisibilityChangedListener listener) { Show(); listener?.OnShown(this); }
        public void Hide() => Visibility = ViewStates.Gone;
        public void Hide(OnVisibilityChangedListener listener) { Hide(); listener?.OnHidden(this); }
        public bool IsOrWillBeShown => Visibility == ViewStates.Visible;
        public bool IsOrWillBeHidden => Visibility != ViewStates.Visible;

        public abstract class OnVisibilityChangedListener : Java.Lang.Object
        {
            public virtual void OnShown(FloatingActionButton fab) { }
            public virtual void OnHidden(FloatingActionButton fab) { }
        }
    }
}
