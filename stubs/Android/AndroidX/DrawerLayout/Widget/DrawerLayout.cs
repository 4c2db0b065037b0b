// Stand-in for AndroidX.DrawerLayout.Widget.DrawerLayout (androidx.drawerlayout): the child with a start/end
// layout_gravity is a drawer, visible only while open; OpenDrawer/CloseDrawer raise DrawerOpened/DrawerClosed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;
        public const int StateIdle = 0;

        readonly HashSet<View> abertas = new HashSet<View>();
        readonly List<IDrawerListener> ouvintes = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public void AddDrawerListener(IDrawerListener listener) => ouvintes.Add(listener);
        public void RemoveDrawerListener(IDrawerListener listener) => ouvintes.Remove(listener);
        public int DrawerLockMode { get; private set; }
        public void SetDrawerLockMode(int lockMode) => DrawerLockMode = lockMode;

        protected override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (EhGaveta(child) && !abertas.Contains(child)) child.Visibility = ViewStates.Invisible;
        }

        static int Gravidade(View v) => (v.LayoutParameters as LayoutParams)?.Gravity ?? 0;

        static bool EhGaveta(View v) => (Gravidade(v) & (int)(GravityFlags.Left | GravityFlags.Right)) != 0;

        View Gaveta(int gravity)
        {
            // Start is always matched with the left edge here. The real layout resolves start and
            // end by layout direction, so in right-to-left start is the right edge.
            bool inicio = ((GravityFlags)gravity & GravityFlags.Start) == GravityFlags.Start || ((GravityFlags)gravity & GravityFlags.Left) == GravityFlags.Left;
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (!EhGaveta(filho)) continue;
                var g = (GravityFlags)Gravidade(filho);
                bool filhoInicio = (g & GravityFlags.Start) == GravityFlags.Start || (g & GravityFlags.Left) == GravityFlags.Left && (g & GravityFlags.Right) != GravityFlags.Right;
                if (filhoInicio == inicio) return filho;
            }
            return null;
        }

        public void OpenDrawer(int gravity) => OpenDrawer(Gaveta(gravity) ?? throw new Java.Lang.IllegalArgumentException("No drawer view found with gravity " + gravity));
        public void OpenDrawer(int gravity, bool animate) => OpenDrawer(gravity);
        public void OpenDrawer(View drawerView, bool animate) => OpenDrawer(drawerView);

        public void OpenDrawer(View drawerView)
        {
            if (!abertas.Add(drawerView)) return;
            drawerView.Visibility = ViewStates.Visible;
            // Listeners get a single slide offset of 1 with no animation, and OnDrawerStateChanged
            // is never called. The real layout reports a run of offsets while the drawer moves.
            foreach (var o in ouvintes.ToList()) { o.OnDrawerSlide(drawerView, 1f); o.OnDrawerOpened(drawerView); }
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawerView));
        }

        public void CloseDrawer(int gravity)
        {
            var gaveta = Gaveta(gravity);
            // A gravity with no drawer is ignored here; the real layout throws
            // IllegalArgumentException, as OpenDrawer does.
            if (gaveta != null) CloseDrawer(gaveta);
        }
        public void CloseDrawer(int gravity, bool animate) => CloseDrawer(gravity);
        public void CloseDrawer(View drawerView, bool animate) => CloseDrawer(drawerView);

        public void CloseDrawer(View drawerView)
        {
            if (!abertas.Remove(drawerView)) return;
            drawerView.Visibility = ViewStates.Invisible;
            foreach (var o in ouvintes.ToList()) { o.OnDrawerSlide(drawerView, 0f); o.OnDrawerClosed(drawerView); }
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawerView));
        }

        public void CloseDrawers()
        {
            foreach (var gaveta in abertas.ToList()) CloseDrawer(gaveta);
        }

        public bool IsDrawerOpen(int drawerGravity) => Gaveta(drawerGravity) is View v && abertas.Contains(v);
        public bool IsDrawerOpen(View drawer) => abertas.Contains(drawer);
        public bool IsDrawerVisible(int drawerGravity) => IsDrawerOpen(drawerGravity);
        public bool IsDrawerVisible(View drawer) => IsDrawerOpen(drawer);

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public class SimpleDrawerListener : Java.Lang.Object, IDrawerListener
        {
            public virtual void OnDrawerClosed(View drawerView) { }
            public virtual void OnDrawerOpened(View drawerView) { }
            public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
            public virtual void OnDrawerStateChanged(int newState) { }
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams d) Gravity = d.Gravity;
            }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var gravidade = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "layout_gravity");
                if (!string.IsNullOrEmpty(gravidade)) Gravity = (int)(GravityFlags)LayoutInflater.Enumeracao(typeof(GravityFlags), gravidade);
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int Gravity { get; set; }
        }
    }
}
