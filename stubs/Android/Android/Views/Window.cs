// Stand-in for Android.Views.Window (Mono.Android): an activity's or dialog's window: its decor view with the content
// frame (android.R.id.content) that SetContentView fills, features, flags, soft-input mode and layout attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        readonly HashSet<WindowFeatures> _recursos = new HashSet<WindowFeatures>();
        DecorView _decor;
        ViewGroup _conteudo;

        public Window(Context context) { Context = context; }
        protected Window(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public IWindowManager WindowManager => Context.GetSystemService(Context.WindowService) as IWindowManager;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Color StatusBarColor { get; set; }
        public Color NavigationBarColor { get; set; }
        public Color TitleColor { get; private set; }
        public bool IsActive { get; private set; }

        /// <summary>The window's top view; its single child is the content frame (android.R.id.content).</summary>
        public View DecorView
        {
            get
            {
                if (_decor == null)
                {
                    _decor = new DecorView(Context);
                    _conteudo = new DecorView(Context) { Id = Android.Resource.Id.Content };
                    _decor.AddView(_conteudo, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                }
                return _decor;
            }
        }
        public View PeekDecorView() => _decor;
        ViewGroup Conteudo { get { _ = DecorView; return _conteudo; } }
        public View CurrentFocus => _decor?.FindFocus();

        public virtual void SetContentView(int layoutResID)
        {
            Conteudo.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Conteudo, true);
        }
        public virtual void SetContentView(View view) => SetContentView(view, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Conteudo.RemoveAllViews();
            Conteudo.AddView(view, @params);
        }
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Conteudo.AddView(view, @params);
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById(id) as T;

        /// <summary>Stand-in hook: the host shows (true) or hides (false) the window, attaching or detaching its views.</summary>
        public void Anexar(bool visivel)
        {
            IsActive = visivel;
            DecorView.AnexarAJanela(visivel);
        }

        /// <summary>
        /// Always returns true in this stub and never checks whether content was already set,
        /// unlike Android, which reports whether the feature is supported and throws if it is
        /// requested after the content view is set.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => _recursos.Add(featureId) || true;
        public bool HasFeature(WindowFeatures feature) => _recursos.Contains(feature);
        public void SetTitleColor(Color textColor) => TitleColor = textColor;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetDimAmount(float amount) => Attributes.DimAmount = amount;
        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
        public void SetBackgroundDrawableResource(int resId) => DecorView.SetBackgroundResource(resId);
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Color color) => NavigationBarColor = color;
    }

    /// <summary>Stand-in for com.android.internal.policy.DecorView: the plain frame at the top of a window.</summary>
    public class DecorView : ViewGroup
    {
        public DecorView(Context context) : base(context) { }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerLayoutParams(int w, int h) : base(w, h) { }
        public GravityFlags Gravity { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public float DimAmount { get; set; } = 1f;
        public float Alpha { get; set; } = 1f;
        public int X { get; set; }
        public int Y { get; set; }
        public int WindowAnimations { get; set; }
        public WindowManagerTypes Type { get; set; } = WindowManagerTypes.Application;
    }

    public enum WindowManagerTypes { BaseApplication = 1, Application = 2, ApplicationOverlay = 2038 }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>Stand-in for android.view.WindowManagerImpl: the device's one display and the views added as overlays.</summary>
    public class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        readonly List<View> _views = new List<View>();
        public Display DefaultDisplay => Display.Padrao;
        public IReadOnlyList<View> Views => _views;
        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            _views.Add(view);
            view.AnexarAJanela(true);
        }
        public void RemoveView(View view)
        {
            if (_views.Remove(view)) view.AnexarAJanela(false);
        }
        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
    }

    public class WindowManagerBadTokenException : Java.Lang.RuntimeException
    {
        public WindowManagerBadTokenException() { }
        public WindowManagerBadTokenException(string message) : base(message) { }
    }

    /// <summary>Stand-in for Android.Views.Display: the device's screen (size, density, rotation), set by the device.</summary>
    public class Display : Java.Lang.Object
    {
        public static Display Padrao { get; } = new Display();

        public int LarguraPixels { get; set; } = 1080;
        public int AlturaPixels { get; set; } = 2340;
        public float Densidade { get => Android.Host.Recursos.Densidade; set => Android.Host.Recursos.Densidade = value; }
        public int Dpi => (int)(Densidade * 160);

        public int DisplayId => 0;
        public SurfaceOrientation Rotation { get; set; } = SurfaceOrientation.Rotation0;
        /// <summary>
        /// Fixed at 60 in this stub, unlike Android, which reports the screen's real rate.
        /// </summary>
        public float RefreshRate => 60f;
        [Obsolete] public int Width => LarguraPixels;
        [Obsolete] public int Height => AlturaPixels;
        public void GetSize(Point outSize) { outSize.X = LarguraPixels; outSize.Y = AlturaPixels; }
        /// <summary>
        /// Gives the same size as GetSize in this stub, unlike Android, where the real size can
        /// include the system bars that GetSize leaves out.
        /// </summary>
        public void GetRealSize(Point outSize) => GetSize(outSize);
    }
}
