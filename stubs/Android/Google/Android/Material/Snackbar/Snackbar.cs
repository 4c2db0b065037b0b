// Stand-in for Google.Android.Material.Snackbar.Snackbar (material): a message bar with an optional action; its View
// holds the message (snackbar_text) and the action button (snackbar_action, a tap runs the action and dismisses it).
// Show() puts "Snackbar: <text>" on the device's screen.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : BaseTransientBottomBar
    {
        readonly SnackbarLayout _layout;
        readonly TextView _texto;
        readonly global::Android.Widget.Button _acao;
        global::Android.Views.View.IOnClickListener _ouvinteDaAcao;
        Action<global::Android.Views.View> _acaoDelegada;

        protected Snackbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        Snackbar(global::Android.Views.View pai, ICharSequence texto, int duracao)
        {
            var context = pai.Context;
            _layout = new SnackbarLayout(context);
            _texto = new TextView(context) { Id = IdDe("snackbar_text") };
            _acao = new global::Android.Widget.Button(context) { Id = IdDe("snackbar_action"), Visibility = ViewStates.Gone };
            _acao.Click += (s, e) => ExecutarAcao();
            _layout.AddView(_texto);
            _layout.AddView(_acao);
            _texto.TextFormatted = texto;
            Duration = duracao;
        }

        static int IdDe(string nome)
        {
            int id = global::Android.Host.Recursos.Id("id", nome);
            return id == 0 ? global::Android.Views.View.NoId : id;
        }

        public static Snackbar Make(global::Android.Views.View view, string text, int duration)
            => Make(view, new Java.Lang.String(text ?? ""), duration);
        /// <summary>
        /// Throws only for a null view and uses it just for its Context; the library walks up from
        /// the view to a CoordinatorLayout or the window's content frame and throws if it finds
        /// neither.
        /// </summary>
        public static Snackbar Make(global::Android.Views.View view, ICharSequence text, int duration)
        {
            if (view == null) throw new IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            return new Snackbar(view, text, duration);
        }
        public static Snackbar Make(global::Android.Views.View view, int resId, int duration)
            => Make(view, global::Android.Host.Recursos.Texto(resId), duration);
        public static Snackbar Make(Context context, global::Android.Views.View view, string text, int duration) => Make(view, text, duration);

        public override global::Android.Views.View View => _layout;
        public string Text => _texto.Text;
        internal override string Linha => "Snackbar: " + _texto.Text + (_acao.Visibility == ViewStates.Visible ? " [" + _acao.Text + "]" : "");

        public Snackbar SetText(string message) { _texto.Text = message; return this; }
        public Snackbar SetText(ICharSequence message) { _texto.TextFormatted = message; return this; }
        public Snackbar SetText(int resId) { _texto.SetText(resId); return this; }
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public Snackbar SetTextColor(Color color) { _texto.SetTextColor(color); return this; }
        public Snackbar SetActionTextColor(Color color) { _acao.SetTextColor(color); return this; }
        public Snackbar SetBackgroundTint(int color) { _layout.SetBackgroundColor(new Color(color)); return this; }
        /// <summary>
        /// The width is ignored here, while the library uses it to decide whether the action fits
        /// inline.
        /// </summary>
        public Snackbar SetMaxInlineActionWidth(int width) => this;

        public Snackbar SetAction(string text, Action<global::Android.Views.View> clickHandler)
        {
            _acaoDelegada = clickHandler;
            _ouvinteDaAcao = null;
            return MostrarAcao(text);
        }
        public Snackbar SetAction(ICharSequence text, global::Android.Views.View.IOnClickListener listener)
        {
            _ouvinteDaAcao = listener;
            _acaoDelegada = null;
            return MostrarAcao(text?.ToString());
        }
        public Snackbar SetAction(string text, global::Android.Views.View.IOnClickListener listener) => SetAction(new Java.Lang.String(text ?? ""), listener);
        public Snackbar SetAction(int resId, Action<global::Android.Views.View> clickHandler) => SetAction(global::Android.Host.Recursos.Texto(resId), clickHandler);
        public Snackbar SetAction(int resId, global::Android.Views.View.IOnClickListener listener) => SetAction(global::Android.Host.Recursos.Texto(resId), listener);

        Snackbar MostrarAcao(string texto)
        {
            bool semAcao = string.IsNullOrEmpty(texto) || (_acaoDelegada == null && _ouvinteDaAcao == null);
            _acao.Visibility = semAcao ? ViewStates.Gone : ViewStates.Visible;
            _acao.Text = texto ?? "";
            return this;
        }

        void ExecutarAcao()
        {
            _ouvinteDaAcao?.OnClick(_acao);
            _acaoDelegada?.Invoke(_acao);
            Fechar(BaseCallback.DismissEventAction);
        }

        public Snackbar AddCallback(Callback callback) { if (callback != null) Callbacks.Add(callback); return this; }
        public Snackbar RemoveCallback(Callback callback) { Callbacks.Remove(callback); return this; }
        /// <summary>
        /// Clears every callback, including those from AddCallback, whereas the library removes
        /// only the one set by an earlier SetCallback.
        /// </summary>
        [Obsolete] public Snackbar SetCallback(Callback callback) { Callbacks.Clear(); return AddCallback(callback); }

        public class Callback : BaseCallback
        {
            public virtual void OnShown(Snackbar sb) { }
            public virtual void OnDismissed(Snackbar transientBottomBar, int @event) { }
            public override void OnShown(Java.Lang.Object transientBottomBar) => OnShown((Snackbar)transientBottomBar);
            public override void OnDismissed(Java.Lang.Object transientBottomBar, int @event) => OnDismissed((Snackbar)transientBottomBar, @event);
        }

        public sealed class SnackbarLayout : LinearLayout
        {
            public SnackbarLayout(Context context) : base(context) { }
        }
    }
}
