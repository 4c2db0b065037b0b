// Shared part of Android.App.AlertDialog and AndroidX.AppCompat.App.AlertDialog: what their Builders store, and the view
// tree the dialog lays out (title, message or list of items, optional view, up to three buttons android:id/button1..3);
// a button or item runs its handler and closes the dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    internal class Alerta
    {
        internal readonly Dictionary<int, (string Texto, EventHandler<DialogClickEventArgs> Acao)> botoes = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        readonly Dictionary<int, Button> viewsDosBotoes = new Dictionary<int, Button>();
        internal string titulo, mensagem;
        internal View vista;
        internal int layoutDaVista;
        internal string[] itens;
        internal EventHandler<DialogClickEventArgs> aoEscolherItem;
        internal bool cancelavel = true;
        internal IDialogInterfaceOnCancelListener aoCancelar;
        internal IDialogInterfaceOnDismissListener aoDispensar;
        TextView viewDaMensagem;

        internal ListView ListView { get; private set; }

        internal void SetMessage(string message)
        {
            mensagem = message;
            if (viewDaMensagem != null) viewDaMensagem.Text = message;
        }

        internal Button GetButton(int whichButton) => viewsDosBotoes.TryGetValue(whichButton, out var b) ? b : null;

        internal static EventHandler<DialogClickEventArgs> De(IDialogInterfaceOnClickListener l)
            => l == null ? null : (s, e) => l.OnClick((IDialogInterface)s, e.Which);

        /// <summary>Builder.Create: hands what the builder stored to the new dialog d (whose own part is destino).</summary>
        internal void Aplicar(Dialog d, Alerta destino)
        {
            if (titulo != null) d.SetTitle(titulo);
            if (mensagem != null) destino.SetMessage(mensagem);
            if (vista != null) destino.vista = vista;
            else if (layoutDaVista != 0) destino.vista = LayoutInflater.From(d.Context).Inflate(layoutDaVista, null);
            if (itens != null) (destino.itens, destino.aoEscolherItem) = (itens, aoEscolherItem);
            foreach (var b in botoes) destino.botoes[b.Key] = b.Value;
            d.SetCancelable(cancelavel);
            if (cancelavel) d.SetCanceledOnTouchOutside(true);
            d.SetOnCancelListener(aoCancelar);
            d.SetOnDismissListener(aoDispensar);
        }

        /// <summary>The dialog's content view (OnCreate); soltarVista first takes the custom view out of a former parent.</summary>
        internal View Montar(Dialog d, bool soltarVista)
        {
            var contexto = d.Context;
            var raiz = new LinearLayout(contexto) { Orientation = Orientation.Vertical };
            if (d.Titulo != null)
                raiz.AddView(new TextView(contexto) { Id = Android.Resource.Id.Title, Text = d.Titulo });
            if (mensagem != null)
                raiz.AddView(viewDaMensagem = new TextView(contexto) { Id = Android.Resource.Id.Message, Text = mensagem });
            if (itens != null)
            {
                ListView = new ListView(contexto) { Id = Android.Resource.Id.List };
                ListView.Adapter = new ArrayAdapter<string>(contexto, Android.Resource.Layout.SelectDialogItem, itens);
                ListView.ItemClick += (s, e) =>
                {
                    aoEscolherItem?.Invoke(d, new DialogClickEventArgs(e.Position));
                    d.Dismiss();
                };
                raiz.AddView(ListView);
            }
            if (vista != null)
            {
                if (soltarVista) (vista.Parent as ViewGroup)?.RemoveView(vista);
                var custom = new FrameLayout(contexto) { Id = Android.Resource.Id.Custom };
                custom.AddView(vista);
                raiz.AddView(custom);
            }
            var painel = new LinearLayout(contexto) { Orientation = Orientation.Horizontal };
            foreach (var (qual, id) in new[] { (-3, Android.Resource.Id.Button3), (-2, Android.Resource.Id.Button2), (-1, Android.Resource.Id.Button1) })
            {
                if (!botoes.TryGetValue(qual, out var botao)) continue;
                var view = new Button(contexto) { Id = id, Text = botao.Texto };
                var which = qual;
                view.Click += (s, e) =>
                {
                    botao.Acao?.Invoke(d, new DialogClickEventArgs(which));
                    d.Dismiss();
                };
                viewsDosBotoes[qual] = view;
                painel.AddView(view);
            }
            raiz.AddView(painel);
            return raiz;
        }
    }
}
