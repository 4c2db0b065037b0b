// Stand-in for Android.Widget.Toast (Mono.Android): Show() puts "Toast: <text>" on the device's screen.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        protected Toast(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Toast(Context context) { Context = context; }

        public Context Context { get; }
        public ICharSequence Texto { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public GravityFlags Gravity { get; private set; }
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
            => MakeText(context, new Java.Lang.String(text ?? ""), duration);

        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration)
            => new Toast(context) { Texto = text, Duration = duration };

        public static Toast MakeText(Context context, int resId, ToastLength duration)
            => MakeText(context, Android.Host.Recursos.Texto(resId), duration);

        public void SetText(string s) => Texto = new Java.Lang.String(s ?? "");
        public void SetText(ICharSequence s) => Texto = s;
        public void SetText(int resId) => SetText(Android.Host.Recursos.Texto(resId));
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { Gravity = gravity; XOffset = xOffset; YOffset = yOffset; }

        public virtual void Show()
        {
            var texto = Texto?.ToString();
            if (texto == null && View != null) texto = TextoDaView(View);
            // Duration, Gravity and the offsets are not used here; nothing is queued or timed as
            // in Android.
            Android.Host.Dispositivo.Mostrar("Toast: " + texto);
        }

        /// <summary>
        /// Empty here, unlike Android, where Cancel hides a showing toast or drops a queued one.
        /// </summary>
        public virtual void Cancel() { }

        static string TextoDaView(View v)
        {
            if (v is TextView t) return t.Text;
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                {
                    var s = TextoDaView(g.GetChildAt(i));
                    if (!string.IsNullOrEmpty(s)) return s;
                }
            return null;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }
}
