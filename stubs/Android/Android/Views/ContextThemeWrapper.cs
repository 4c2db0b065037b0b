// Stand-in for Android.Views.ContextThemeWrapper (Mono.Android): a ContextWrapper with its own theme (a style resource).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        int temaId;
        Resources.Theme tema;

        public ContextThemeWrapper() : base(null) { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { temaId = themeResId; }
        public ContextThemeWrapper(Context @base, Resources.Theme theme) : base(@base) { tema = theme; }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual int ThemeResId => temaId;

        public override Resources.Theme Theme
        {
            get
            {
                if (tema == null)
                {
                    tema = Resources.NewTheme();
                    var baseTheme = BaseContext?.Theme;
                    if (baseTheme != null) tema.SetTo(baseTheme);
                    // With no theme resource id, Android applies a default system theme; here none
                    // is applied, leaving only the base context's theme copied in.
                    if (temaId != 0) tema.ApplyStyle(temaId, true);
                }
                return tema;
            }
        }

        LayoutInflater inflater;

        public override Java.Lang.Object GetSystemService(string name)
        {
            // As on Android: this context's own inflater, cloned from the base context's, so views get this theme.
            if (name == LayoutInflaterService)
                return inflater ??= LayoutInflater.From(BaseContext).CloneInContext(this);
            return base.GetSystemService(name);
        }

        public override void SetTheme(int resid)
        {
            if (temaId == resid) return;
            temaId = resid;
            tema?.ApplyStyle(resid, true);
        }
    }
}
