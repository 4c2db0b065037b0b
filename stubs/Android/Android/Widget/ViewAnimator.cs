// Stand-in for Android.Widget.ViewAnimator, ViewFlipper and ViewSwitcher (Mono.Android): show one child at a time
// (DisplayedChild), the others gone.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget
{
    public class ViewAnimator : FrameLayout
    {
        int _exibido;

        protected ViewAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ViewAnimator(Context context) : base(context) { }
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Android.Views.Animations.Animation InAnimation { get; set; }
        public Android.Views.Animations.Animation OutAnimation { get; set; }
        public bool AnimateFirstView { get; set; } = true;
        public void SetInAnimation(Context context, int resourceID) => InAnimation = AnimationUtils.LoadAnimation(context, resourceID);
        public void SetOutAnimation(Context context, int resourceID) => OutAnimation = AnimationUtils.LoadAnimation(context, resourceID);

        public virtual int DisplayedChild
        {
            get => _exibido;
            set
            {
                int i = value;
                if (i >= ChildCount) i = 0;
                else if (i < 0) i = ChildCount - 1;
                _exibido = i;
                MostrarSo(i);
            }
        }

        public View CurrentView => GetChildAt(_exibido);
        public virtual void ShowNext() => DisplayedChild = _exibido + 1;
        public virtual void ShowPrevious() => DisplayedChild = _exibido - 1;

        void MostrarSo(int indice)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (i == indice)
                {
                    // AnimateFirstView is never read here, so the first child can get the
                    // in-animation, which Android skips when that flag is false.
                    if (filho.Visibility != ViewStates.Visible && InAnimation != null) filho.StartAnimation(InAnimation);
                    filho.Visibility = ViewStates.Visible;
                }
                else
                {
                    if (filho.Visibility == ViewStates.Visible && OutAnimation != null) filho.StartAnimation(OutAnimation);
                    filho.Visibility = ViewStates.Gone;
                }
            }
        }

        protected override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            // An added child never shifts DisplayedChild here, unlike Android, which moves the
            // index up when a child is inserted at or before it.
            child.Visibility = ChildCount == 1 ? ViewStates.Visible : ViewStates.Gone;
            if (ChildCount == 1) _exibido = 0;
        }
    }

    public class ViewFlipper : ViewAnimator
    {
        protected ViewFlipper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int FlipInterval { get; set; } = 3000;
        public void SetFlipInterval(int milliseconds) => FlipInterval = milliseconds;
        public bool IsFlipping { get; private set; }
        public bool AutoStart { get; set; }

        public void StartFlipping()
        {
            if (IsFlipping) return;
            IsFlipping = true;
            Virar();
        }

        /// <summary>
        /// This keeps flipping whether or not the view is attached or visible, and AutoStart never
        /// starts it, unlike Android.
        /// </summary>
        void Virar() => PostDelayed(() => { if (!IsFlipping) return; ShowNext(); Virar(); }, FlipInterval);

        public void StopFlipping() => IsFlipping = false;
    }

    public class ViewSwitcher : ViewAnimator
    {
        IViewFactory _fabrica;

        protected ViewSwitcher(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ViewSwitcher(Context context) : base(context) { }
        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public View NextView => GetChildAt(DisplayedChild == 0 ? 1 : 0);

        public void SetFactory(IViewFactory factory)
        {
            _fabrica = factory;
            AddView(_fabrica.MakeView());
            AddView(_fabrica.MakeView());
        }

        public void Reset()
        {
            for (int i = 0; i < ChildCount; i++) GetChildAt(i).Visibility = ViewStates.Gone;
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (ChildCount >= 2) throw new Java.Lang.IllegalStateException("Can't add more than 2 views to a ViewSwitcher");
            base.AddView(child, index, @params);
        }

        public interface IViewFactory : IJavaObject
        {
            View MakeView();
        }
    }
}
