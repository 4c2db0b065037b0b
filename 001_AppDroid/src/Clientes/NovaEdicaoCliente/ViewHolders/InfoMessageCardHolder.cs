/*
 * Shows an information card row in the client editing list. The holder inflates the
 * HolderInfoMessage layout, and each bind gives the card the item's id and message text.
 */
using Android.Content;
using Android.Views;
using App.Droid.Utils;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils.Componentes;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class InfoMessageCardHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly InfoMessageCard _imFeedbackCompletarDadosCnpj;
        
        private InfoMessageCardHolder(View itemView) : base(itemView)
        {
            _imFeedbackCompletarDadosCnpj = ItemView.FindViewById<InfoMessageCard>(Resource.Id.imFeedbackCompletarDadosCnpj);
        }
        
        public static InfoMessageCardHolder Criar(ViewGroup parent)
        {
            return new InfoMessageCardHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderInfoMessage, parent, false));
        }
        
        public void Configurar(BaseItemEdicaoCliente item)
        {
            // The cast throws InvalidCastException if the holder is bound to any item other than
            // an ItemInfoMessageCard.
            var info = (ItemInfoMessageCard)item;
            _imFeedbackCompletarDadosCnpj.Id = item.Id;
            _imFeedbackCompletarDadosCnpj.ConfigurarMensagem(info.Texto);
        }
    }
}
