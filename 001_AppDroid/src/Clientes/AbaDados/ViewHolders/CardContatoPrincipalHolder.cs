/*
 * Card for one main-contact row of the client data list. Criar inflates the card layout.
 * Configurar fills the icon, optional label, text and text colour from a SecaoContatoPrincipal and
 * stores that section. A tap on the text then reports the section's action through the adapter's
 * callback.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Utils;
using App.Droid.Extensions;


namespace App.Droid.Clientes.AbaDados.ViewHolders
{
    public class CardContatoPrincipalHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private readonly ImageView _ivIcone;
        private readonly TextView _tvLabel;
        private readonly TextView _tvTexto;

        private SecaoContatoPrincipal _contato;
        private readonly Action<IndiceAcaoAbaDados> _itemClick;

        private CardContatoPrincipalHolder(View itemView,
            Action<IndiceAcaoAbaDados> itemClick) : base(itemView)
        {
            _ivIcone = itemView.FindViewById<ImageView>(Resource.Id.ivIcone);
            _tvLabel = itemView.FindViewById<TextView>(Resource.Id.tvLabel);
            _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTexto);

            _itemClick = itemClick;

            // Only the text view is made clickable; the null-conditional call tolerates a layout
            // without tvTexto.
            _tvTexto?.SetOnClickListener(this);
        }

        public static CardContatoPrincipalHolder Criar(ViewGroup parent, Action<IndiceAcaoAbaDados> itemClick)
        {
            var itemView = LayoutInflater.From(parent.Context)?
                .Inflate(Resource.Layout.layout_card_contato_principal, parent, false);

            var holder = new CardContatoPrincipalHolder(itemView, itemClick);
            return holder;
        }

        /// <summary>
        /// Must run before a tap is handled, since OnClick reads the stored section. A null Label
        /// hides the label view, and it is shown again explicitly when a recycled holder is bound
        /// to a section that has one.
        /// </summary>
        public void Configurar(SecaoContatoPrincipal contato)
        {
            _contato = contato;

            _ivIcone.SetImageResource(contato.Icone);

            var exibirLabel = contato.Label != null;
            _tvLabel.ExibirView(estaVisivel: exibirLabel);
            if (exibirLabel)
            {
                _tvLabel.Text = contato.Label;
            }

            _tvTexto.Text = contato.Texto;
            // CorTexto is resolved through ObterCor on the text view's context before being
            // applied.
            var cor = _tvTexto.Context.ObterCor(contato.CorTexto);
            _tvTexto.SetTextColor(cor);
        }

        /// <summary>
        /// Rows whose section has no IndiceAcao do nothing on tap; otherwise the nullable value is
        /// unwrapped and sent to the callback.
        /// </summary>
        public void OnClick(View v)
        {
            if (_contato.IndiceAcao != null)
            {
                _itemClick?.Invoke((IndiceAcaoAbaDados)_contato.IndiceAcao);
            }
        }
    }
}
