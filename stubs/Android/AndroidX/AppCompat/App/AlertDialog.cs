// Stand-in for AndroidX.AppCompat.App.AppCompatDialog / AlertDialog and its Builder (androidx.appcompat): a dialog with a
// title, a message or a list of items, an optional view and up to three buttons (android:id/button1..3) the device taps;
// a button or item runs its handler and closes the dialog.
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
        readonly Dictionary<int, (string Texto, EventHandler<DialogClickEventArgs> Acao)> botoes = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        readonly Dictionary<int, Button> viewsDosBotoes = new Dictionary<int, Button>();
        string mensagem;
        View vista;
        string[] itens;
        EventHandler<DialogClickEventArgs> aoEscolherItem;
        TextView viewDaMensagem;

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Mensagem => mensagem;
        public IReadOnlyList<string> Itens => itens;
        public ListView ListView { get; private set; }

        public void SetMessage(string message)
        {
            mensagem = message;
            if (viewDaMensagem != null) viewDaMensagem.Text = message;
        }

        public void SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
        public void SetView(View view) => vista = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => botoes[whichButton] = (text, handler);

        internal void DefinirItens(string[] lista, EventHandler<DialogClickEventArgs> handler)
        {
            itens = lista;
            aoEscolherItem = handler;
        }

        /// <summary>The button (DialogButtonType Positive -1, Negative -2, Neutral -3) once the dialog has been shown.</summary>
        public Button GetButton(int whichButton) => viewsDosBotoes.TryGetValue(whichButton, out var b) ? b : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var contexto = Context;
            var raiz = new LinearLayout(contexto) { Orientation = Orientation.Vertical };
            if (Titulo != null) raiz.AddView(new TextView(contexto) { Id = Android.Resource.Id.Title, Text = Titulo });
            if (mensagem != null) raiz.AddView(viewDaMensagem = new TextView(contexto) { Id = Android.Resource.Id.Message, Text = mensagem });
            if (itens != null)
            {
                ListView = new ListView(contexto) { Id = Android.Resource.Id.List };
                ListView.Adapter = new ArrayAdapter<string>(contexto, Android.Resource.Layout.SelectDialogItem, itens);
                ListView.ItemClick += (s, e) =>
                {
                    aoEscolherItem?.Invoke(this, new DialogClickEventArgs(e.Position));
                    Dismiss();
                };
                raiz.AddView(ListView);
            }
            if (vista != null)
            {
                (vista.Parent as ViewGroup)?.RemoveView(vista);
                var custom = new FrameLayout(contexto) { Id = Android.Resource.Id.Custom };
                custom.AddView(vista);
                raiz.AddView(custom);
            }
            var painel = new LinearLayout(contexto) { Orientation = Orientation.Horizontal };
            foreach (var (qual, id) in new[] { (-3, Android.Resource.Id.Button3), (-2, Android.Resource.Id.Button2), (-1, Android.Resource.Id.Button1) })
            {
                if (!botoes.TryGetValue(qual, out var botao)) continue;
                var view = new Button(contexto) { Id = id, Text = botao.Texto };
                int which = qual;
                view.Click += (s, e) =>
                {
                    botao.Acao?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                viewsDosBotoes[qual] = view;
                painel.AddView(view);
            }
            raiz.AddView(painel);
            SetContentView(raiz);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context contexto;
            readonly int tema;
            readonly Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> botoes = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
            string titulo, mensagem;
            View vista;
            int layoutDaVista;
            string[] itens;
            EventHandler<DialogClickEventArgs> aoEscolherItem;
            bool cancelavel = true;
            IDialogInterfaceOnCancelListener aoCancelar;
            IDialogInterfaceOnDismissListener aoDispensar;

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                contexto = context ?? throw new ArgumentNullException(nameof(context));
                tema = themeResId;
            }

            public Context Context => contexto;

            string Texto(int resId) => contexto.GetString(resId);
            Builder Botao(int qual, string texto, EventHandler<DialogClickEventArgs> acao) { botoes[qual] = (texto, acao); return this; }
            static EventHandler<DialogClickEventArgs> De(IDialogInterfaceOnClickListener l) => l == null ? null : (s, e) => l.OnClick((IDialogInterface)s, e.Which);

            public Builder SetTitle(string title) { titulo = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(Texto(titleId));
            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
            public Builder SetMessage(string message) { mensagem = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(Texto(messageId));
            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
            public Builder SetView(View view) { vista = view; return this; }
            public Builder SetView(int layoutResId) { layoutDaVista = layoutResId; return this; }
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { cancelavel = cancelable; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener onCancelListener) { aoCancelar = onCancelListener; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener) { aoDispensar = onDismissListener; return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { itens = items; aoEscolherItem = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(contexto.Resources.GetStringArray(itemsId), handler);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-1, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-1, Texto(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-1, text, De(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-2, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-2, Texto(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Botao(-2, text, De(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(-3, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Botao(-3, Texto(textId), handler);

            public AlertDialog Create()
            {
                var d = new AlertDialog(contexto, tema);
                if (titulo != null) d.SetTitle(titulo);
                if (mensagem != null) d.SetMessage(mensagem);
                if (vista != null) d.SetView(vista);
                else if (layoutDaVista != 0) d.SetView(LayoutInflater.From(d.Context).Inflate(layoutDaVista, null));
                if (itens != null) d.DefinirItens(itens, aoEscolherItem);
                foreach (var b in botoes) d.SetButton(b.Key, b.Value.Item1, b.Value.Item2);
                d.SetCancelable(cancelavel);
                if (cancelavel) d.SetCanceledOnTouchOutside(true);
                d.SetOnCancelListener(aoCancelar);
                d.SetOnDismissListener(aoDispensar);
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
