// Stand-in for Android.Widget.PopupWindow (Mono.Android): shows its content view as the device's current window
// over the screen (anchored to a view or placed) until dismissed.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public class PopupWindow : Java.Lang.Object
    {
        IOnDismissListener _aoFechar;

        protected PopupWindow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public PopupWindow() : this(null, 0, 0, false) { }
        /// <summary>
        /// The context is ignored here; Android keeps it to reach the window manager.
        /// </summary>
        public PopupWindow(Context context) : this(null, 0, 0, false) { }
        public PopupWindow(View contentView) : this(contentView, 0, 0, false) { }
        public PopupWindow(int width, int height) : this(null, width, height, false) { }
        public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
            Focusable = focusable;
        }

        public event EventHandler DismissEvent;

        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public bool Touchable { get; set; } = true;
        public bool OutsideTouchable { get; set; }
        public float Elevation { get; set; }
        public bool OverlapAnchor { get; set; }
        public int AnimationStyle { get; set; }
        public Drawable Background { get; private set; }
        public void SetBackgroundDrawable(Drawable background) => Background = background;
        public void SetOnDismissListener(IOnDismissListener onDismissListener) => _aoFechar = onDismissListener;

        public bool IsShowing { get; private set; }
        /// <summary>The view the popup hangs from (ShowAsDropDown) or is placed over (ShowAtLocation).</summary>
        public View Ancora { get; private set; }

        public virtual void ShowAsDropDown(View anchor) => ShowAsDropDown(anchor, 0, 0, GravityFlags.Top | GravityFlags.Start);
        public virtual void ShowAsDropDown(View anchor, int xoff, int yoff) => ShowAsDropDown(anchor, xoff, yoff, GravityFlags.Top | GravityFlags.Start);
        /// <summary>
        /// xoff, yoff and gravity are ignored here; Android offsets the popup from the anchor by
        /// them.
        /// </summary>
        public virtual void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity)
        {
            if (anchor != null && !anchor.IsAttachedToWindow)
                throw new WindowManagerBadTokenException("Unable to add window -- token null is not valid; is your activity running?");
            Mostrar(anchor);
        }

        /// <summary>
        /// gravity, x and y are ignored here, unlike Android, which places the popup at those
        /// coordinates.
        /// </summary>
        public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Mostrar(parent);

        void Mostrar(View ancora)
        {
            if (IsShowing || ContentView == null) return;
            Ancora = ancora;
            IsShowing = true;
            Android.Host.Dispositivo.MostrarDialogo(this, ancora?.Context);
            ContentView.AnexarAJanela(true);
        }

        /// <summary>
        /// An empty body here; Android reapplies the popup's current settings to a popup on screen.
        /// </summary>
        public virtual void Update() { }
        /// <summary>
        /// Only stores the size here; Android also resizes a popup that is showing.
        /// </summary>
        public virtual void Update(int width, int height) { Width = width; Height = height; }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            ContentView?.AnexarAJanela(false);
            Android.Host.Dispositivo.FecharDialogo(this);
            _aoFechar?.OnDismiss();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnDismissListener : IJavaObject
        {
            void OnDismiss();
        }
    }
}
