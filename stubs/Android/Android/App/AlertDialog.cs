// Stand-in for Android.App.AlertDialog and its Builder (Mono.Android): a dialog with a title, a message or a list of
// items, an optional view and up to three buttons (android:id/button1..3) that the device taps. The layout and the
// builder's state are shared with AndroidX.AppCompat.App.AlertDialog (Alerta.cs).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class AlertDialog : Dialog
    {
        public const int ThemeHoloLight = 3;
        public const int ThemeDeviceDefaultLight = 5;

        internal readonly Alerta alerta = new Alerta();

        protected AlertDialog(Context context) : base(context) { }
        /// <summary>
        /// Only a themeResId whose resource type is style is kept; anything else becomes 0. In
        /// Android, small legacy values such as ThemeHoloLight 3 and ThemeDeviceDefaultLight 5
        /// select built-in dialog themes, but here they fall back to 0 unless the resource lookup
        /// reports them as styles.
        /// </summary>
        protected AlertDialog(Context context, int themeResId) : base(context, IsTema(themeResId) ? themeResId : 0) { }
        protected AlertDialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(context, cancelable, cancelListener) { }
        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static bool IsTema(int id) => id != 0 && Android.Host.Recursos.Tipo(id) == "style";

        public string Mensagem => alerta.mensagem;
        public IReadOnlyList<string> Itens => alerta.itens;

        public void SetMessage(string message) => alerta.SetMessage(message);

        public void SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

        public void SetView(View view) => alerta.vista = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
            => alerta.botoes[whichButton] = (text, handler);

        public void SetButton(int whichButton, Java.Lang.ICharSequence text, IDialogInterfaceOnClickListener listener)
            => alerta.botoes[whichButton] = (text?.ToString(), listener == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => listener.OnClick(this, e.Which)));

        /// <summary>The button (DialogButtonType Positive -1, Negative -2, Neutral -3) once the dialog has been created.</summary>
        public Button GetButton(int whichButton) => alerta.GetButton(whichButton);

        public ListView ListView => alerta.ListView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(alerta.Montar(this, soltarVista: false));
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

            public Builder SetTitle(string title) { dados.titulo = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(Texto(titleId));
            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
            public Builder SetMessage(string message) { dados.mensagem = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(Texto(messageId));
            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
            public Builder SetView(View view) { dados.vista = view; return this; }
            public Builder SetView(int layoutResId) { dados.layoutDaVista = layoutResId; return this; }
            /// <summary>
            /// Both SetIcon overloads ignore their argument here and store nothing, so no icon is
            /// ever laid out. In Android, the icon is shown beside the title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { dados.cancelavel = cancelable; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener onCancelListener) { dados.aoCancelar = onCancelListener; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener) { dados.aoDispensar = onDismissListener; return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dados.itens = items; dados.aoEscolherItem = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(contexto.Resources.GetStringArray(itemsId), handler);
            public Builder SetItems(Java.Lang.ICharSequence[] items, IDialogInterfaceOnClickListener listener)
                => SetItems(Array.ConvertAll(items, i => i.ToString()), (s, e) => listener?.OnClick((IDialogInterface)s, e.Which));

            Builder Botao(int qual, string texto, EventHandler<DialogClickEventArgs> acao) { dados.botoes[qual] = (texto, acao); return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-1, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-1, Texto(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-1, text, Alerta.De(listener));
            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Botao(-1, Texto(textId), Alerta.De(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-2, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-2, Texto(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-2, text, Alerta.De(listener));
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Botao(-2, Texto(textId), Alerta.De(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-3, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-3, Texto(textId), handler);
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-3, text, Alerta.De(listener));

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
