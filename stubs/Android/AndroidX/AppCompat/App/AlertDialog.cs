// Stand-in for AndroidX.AppCompat.App.AppCompatDialog / AlertDialog and its Builder (androidx.appcompat): a dialog with a
// title, a message or a list of items, an optional view and up to three buttons (android:id/button1..3) the device taps;
// a button or item runs its handler and closes the dialog. The layout and the builder's state are shared with
// Android.App.AlertDialog (Android/App/Alerta.cs).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
        protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool SupportRequestWindowFeature(int featureId) => RequestWindowFeature(featureId);
    }

    public class AlertDialog : AppCompatDialog
    {
        internal readonly Alerta alerta = new Alerta();

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Mensagem => alerta.mensagem;
        public IReadOnlyList<string> Itens => alerta.itens;
        public ListView ListView => alerta.ListView;

        public void SetMessage(string message) => alerta.SetMessage(message);
        public void SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
        public void SetView(View view) => alerta.vista = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => alerta.botoes[whichButton] = (text, handler);

        /// <summary>The button (DialogButtonType Positive -1, Negative -2, Neutral -3) once the dialog has been shown.</summary>
        public Button GetButton(int whichButton) => alerta.GetButton(whichButton);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(alerta.Montar(this, soltarVista: true));
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context contexto;
            readonly int tema;
            readonly Alerta dados = new Alerta();

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                contexto = context ?? throw new ArgumentNullException(nameof(context));
                tema = themeResId;
            }

            public Context Context => contexto;

            string Texto(int resId) => contexto.GetString(resId);
            Builder Botao(int qual, string texto, EventHandler<DialogClickEventArgs> acao) { dados.botoes[qual] = (texto, acao); return this; }

            public Builder SetTitle(string title) { dados.titulo = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(Texto(titleId));
            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
            public Builder SetMessage(string message) { dados.mensagem = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(Texto(messageId));
            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
            public Builder SetView(View view) { dados.vista = view; return this; }
            public Builder SetView(int layoutResId) { dados.layoutDaVista = layoutResId; return this; }
            /// <summary>
            /// Both SetIcon overloads ignore the icon and just return the builder; AppCompat shows
            /// the icon beside the title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { dados.cancelavel = cancelable; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener onCancelListener) { dados.aoCancelar = onCancelListener; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener) { dados.aoDispensar = onDismissListener; return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dados.itens = items; dados.aoEscolherItem = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(contexto.Resources.GetStringArray(itemsId), handler);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-1, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-1, Texto(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-1, text, Alerta.De(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-2, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-2, Texto(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-2, text, Alerta.De(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-3, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-3, Texto(textId), handler);

            public AlertDialog Create()
            {
                var d = new AlertDialog(contexto, tema);
                dados.Aplicar(d, d.alerta);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }
}
