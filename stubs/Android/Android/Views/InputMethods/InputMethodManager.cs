// Stand-in for Android.Views.InputMethods.InputMethodManager (Mono.Android): whether the soft keyboard is shown and for
// which view.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The device's one keyboard.</summary>
        public static InputMethodManager Padrao { get; } = new InputMethodManager();

        public bool TecladoVisivel { get; private set; }
        public View ViewDoTeclado { get; private set; }
        public bool IsActive => TecladoVisivel;
        public bool IsActiveFor(View view) => TecladoVisivel && ViewDoTeclado == view;

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // Android shows the keyboard only for the focused editor it serves; here any attached
            // view qualifies.
            if (view == null || !view.IsAttachedToWindow) return false;
            ViewDoTeclado = view;
            TecladoVisivel = true;
            return true;
        }
        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => ShowSoftInput(view, (ShowFlags)(int)flags);
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            // Any non-null token hides here, flags ignored; Android requires the served view's
            // window token and honors the flags.
            if (windowToken == null || !TecladoVisivel) return false;
            TecladoVisivel = false;
            ViewDoTeclado = null;
            return true;
        }
        public void ToggleSoftInputFromWindow(IBinder windowToken, ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            if (windowToken == null) return;
            TecladoVisivel = !TecladoVisivel;
            if (!TecladoVisivel) ViewDoTeclado = null;
        }
        public void ToggleSoftInputFromWindow(IBinder windowToken, ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags) => ToggleSoftInputFromWindow(windowToken, (ShowFlags)(int)showFlags, hideFlags);
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => TecladoVisivel = !TecladoVisivel;
        /// <summary>
        /// Empty here; Android restarts the view's input connection.
        /// </summary>
        public void RestartInput(View view) { }
    }

    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ImeAction
    {
        Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7,
        ImeMaskAction = 255, ImeFlagNoExtractUi = 268435456, ImeFlagNoFullscreen = 33554432
    }
}
