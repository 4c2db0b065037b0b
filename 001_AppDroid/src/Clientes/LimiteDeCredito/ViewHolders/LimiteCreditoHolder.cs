/*
 * Holder for the main credit-limit row: Criar inflates item_limite_credito, and Configurar applies
 * an item's icon, colors, label, text and optional info card. Holders are recycled, so every bind
 * sets the visibility of the label and the card explicitly. This keeps a previous item's label or
 * message from staying on screen.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.LimiteDeCredito.Models;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;

namespace App.Droid.Clientes.LimiteDeCredito.ViewHolders
{
    public class LimiteCreditoHolder : RecyclerView.ViewHolder
    {
        private readonly ImageView _ivIcone;
        private readonly TextView _tvLabel;
        private readonly TextView _tvTexto;
        private readonly InfoMessageCard _imMensagem;

        public LimiteCreditoHolder(View itemView) : base(itemView)
        {
            _ivIcone = itemView.FindViewById<ImageView>(Resource.Id.ivIcone);
            _tvLabel = itemView.FindViewById<TextView>(Resource.Id.tvLabel);
            _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTexto);
            _imMensagem = itemView.FindViewById<InfoMessageCard>(Resource.Id.imMensagem);
        }

        public static LimiteCreditoHolder Criar(ViewGroup parent)
        {
            return new LimiteCreditoHolder(LayoutInflater.From(parent.Context)?
                .Inflate(Resource.Layout.item_limite_credito, parent, false));
        }

        public void Configurar(LimiteCreditoItem item)
        {
            // CorIcone and CorTexto are color resource ids turned into color values through
            // ObterCor. CorIconeBackground is passed as it is to the tint helper.
            _ivIcone.SetColorFilter(_ivIcone.Context.ObterCor(item.CorIcone));
            _ivIcone.SetImageResource(item.Icone);
            _ivIcone.AtribuirBackgroundTintColor(item.CorIconeBackground);

            bool exibirLabel = !string.IsNullOrEmpty(item.Label);
            _tvLabel.ExibirView(exibirLabel);
            if (exibirLabel)
            {
                _tvLabel.Text = item.Label;
            }
            
            _tvTexto.Text = item.Texto;
            _tvTexto.SetTextColor(_tvTexto.Context.ObterCor(item.CorTexto));

            // The card needs both a type and a non-empty message, and it is hidden if either is
            // missing. This check also ensures the null-forgiving Value below runs only when the
            // type is set.
            bool exibirMensagemInformativa = item.InfoMensagemTipo != null && !string.IsNullOrEmpty(item.InfoMensagem);
            _imMensagem.ExibirView(exibirMensagemInformativa);

            if(exibirMensagemInformativa)
            {
                _imMensagem.ConfigurarMensagem(item.InfoMensagem);
                _imMensagem.ConfigurarTema(item.InfoMensagemTipo!.Value);
            }
        }
    }
}
