/*
 * Footer row for a failed page load. It inflates the error card, labels its button "Tentar
 * novamente" once at construction, and sends TentarNovamente to the footer callback when the
 * button is tapped.
 */
using System;
using Android.Views;
using App.Droid.Clientes.NotasFiscais.Models;
using App.Droid.Utils.Componentes;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
	public class NotaFiscalErroFooterViewHolder : RecyclerView.ViewHolder
	{
		private readonly InfoMessageCard 							_imMensagem;
		private Action<EIndiceAcaoNotaFiscalFooterEnum> _itemClick;
		
		private NotaFiscalErroFooterViewHolder(View itemView, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick) 
			: base(itemView)
		{
			_itemClick = itemClick;
			
			_imMensagem = itemView.FindViewById<InfoMessageCard>(Resource.Id.im_mensagem);
			_imMensagem?.ConfigurarBotao("Tentar novamente", BotaoPeltaro.TemaBotaoPeltaro.Secondary);
		}

		public static NotaFiscalErroFooterViewHolder Criar(ViewGroup parent, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick)
		{
			var view = LayoutInflater.From(parent.Context)
				?.Inflate(Resource.Layout.cardview_nota_fiscal_erro, parent, false);

			return new NotaFiscalErroFooterViewHolder(view, itemClick);
		}
		
		public void Atualizar(NotaFiscalFooterErro item)
		{
			// Called on every bind, so only the message changes per bind.
			_imMensagem.ConfigurarMensagem(item.Mensagem);
			
			// Removing before adding keeps a single handler when a recycled holder is bound again.
			_imMensagem.AcaoBotao -= AoClicarEmTentarNovamente;
			_imMensagem.AcaoBotao += AoClicarEmTentarNovamente;
		}

		private void AoClicarEmTentarNovamente() => _itemClick?.Invoke(EIndiceAcaoNotaFiscalFooterEnum.TentarNovamente);
	}
}
