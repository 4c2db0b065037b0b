/*
 * Fills a RecyclerView with a client's contacts, one card per contact showing name, job title,
 * emails and phones. OnCreateViewHolder inflates the card and hands the edit callback to
 * ContatosViewHolder, which calls it with the tapped position. OnBindViewHolder then fills the
 * card through three helpers. Email and phone entries are TextViews built in code, each with its
 * own click listener: emails open the mail chooser through ClickLayoutEmail, and phones open the
 * dialer through ClickLayoutTelefone.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using Core.Contatos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Clientes
{
    public class ContatoClienteAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Held by reference, so ItemCount and positions follow the list the caller passed; the
        /// fragment indexes that same list when a card is tapped.
        /// </summary>
        private List<Contato> contatos;
        Context context;
        private readonly Action<int> _abrirEdicaoContato;

        public ContatoClienteAdapter(Context context, Action<int> abrirEdicaoContato, List<Contato> contatos)
        {
            this.context = context;
            _abrirEdicaoContato = abrirEdicaoContato;
            this.contatos = contatos;
        }

        public override int ItemCount => contatos.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            return new ContatosViewHolder(Android.Views.LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.layout_detalhe_contato, parent, false), _abrirEdicaoContato);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var contato = contatos[position];
            var contatosViewHolder = holder as ContatosViewHolder;

            ConfigurarLayoutCliente(contato, contatosViewHolder);
            ConfigurarLayoutEmail(contato, contatosViewHolder);
            ConfigurarLayoutTelefone(contato, contatosViewHolder);
        }

        private void ConfigurarLayoutCliente(Contato contato, ContatosViewHolder contatosViewHolder)
        {
            contatosViewHolder.TextNome.Text = contato.Nome;

            // Visibility is set in both branches because holders are recycled: a card reused from
            // a contact that had a title would otherwise keep showing it.
            if (string.IsNullOrWhiteSpace(contato.Cargo))
            {
                contatosViewHolder.TextCargo.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                contatosViewHolder.TextCargo.Visibility = Android.Views.ViewStates.Visible;
                contatosViewHolder.TextCargo.Text = contato.Cargo;
            }
        }

        private void ConfigurarLayoutEmail(Contato contato, ContatosViewHolder contatosViewHolder)
        {
            if (contato.Emails.Any())
            {
                contatosViewHolder.LayoutEmail.Visibility = Android.Views.ViewStates.Visible;
                // Clearing first stops a recycled card from keeping the previous contact's
                // addresses on top of the new ones.
                contatosViewHolder.LayoutListaEmail.RemoveAllViews();
                contato.Emails.ToList().ForEach(email =>
                {
                    TextView textView = new TextView(context);
                    textView.SetTextColor(context.ObterCor(Resource.Color.azul_intermediario));
                    Android.Widget.LinearLayout.LayoutParams layoutParams = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, Android.Widget.LinearLayout.LayoutParams.WrapContent);
                    // Margins are in pixels; each address gets 20 px above it and none below.
                    layoutParams.SetMargins(left: 0, top: 20, right: 0, 0);
                    textView.LayoutParameters = layoutParams;
                    textView.TextSize = 16;
                    textView.Text = email.Email_;
                    // Each entry gets its own listener bound to its Email, so a tap sends to that
                    // address only.
                    textView.SetOnClickListener(new ClickLayoutEmail(context, email));
                    contatosViewHolder.LayoutListaEmail.AddView(textView);

                });
            }
            else
            {
                // With no emails the whole section is hidden rather than left empty.
                contatosViewHolder.LayoutEmail.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        private void ConfigurarLayoutTelefone(Contato contato, ContatosViewHolder contatosViewHolder)
        {
            if (contato.Telefones.Any())
            {
                contatosViewHolder.LayoutTelefone.Visibility = Android.Views.ViewStates.Visible;
                // Same clearing as for emails; phone entries also get 10 px below them.
                contatosViewHolder.LayourListaTelefone.RemoveAllViews();
                contato.Telefones.ToList().ForEach(telefone =>
                {
                    TextView textView = new TextView(context);
                    textView.SetTextColor(context.ObterCor(Resource.Color.azul_intermediario));
                    Android.Widget.LinearLayout.LayoutParams layoutParams = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, Android.Widget.LinearLayout.LayoutParams.WrapContent);
                    layoutParams.SetMargins(left: 0, top: 20, right: 0, 10);
                    textView.LayoutParameters = layoutParams;
                    textView.TextSize = 16;
                    textView.Text = telefone.Numero;
                    textView.SetOnClickListener(new ClickLayoutTelefone(context, telefone));
                    contatosViewHolder.LayourListaTelefone.AddView(textView);

                });
            }
            else
            {
                contatosViewHolder.LayoutTelefone.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Tapping a phone entry opens the dialer with the stored number filled in after tel:.
        /// ACTION_DIAL leaves placing the call to the user.
        /// </summary>
        private class ClickLayoutTelefone : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            readonly Context context;
            readonly Telefone telefone;

            public ClickLayoutTelefone(Context context, Telefone telefone)
            {
                this.context = context;
                this.telefone = telefone;
            }

            void Android.Views.View.IOnClickListener.OnClick(Android.Views.View v)
            {
                var uri = Android.Net.Uri.Parse($"tel:{telefone.Numero}");
                var intent = new Intent(Intent.ActionDial, uri);
                context.StartActivity(intent);
            }
        }
    }
}
