/*
 * Footer row with the "Ver mais" button, shown when the view model reports another page. Tapping
 * it sends VerMais to the footer callback, which the fragment turns into a next-page load. The
 * button is set up once in the constructor through ConfigurarBotaoVerMais.
 */
using System;
using Android.Views;
using App.Droid.Clientes.NotasFiscais.Models;
using App.Droid.Utils.Componentes;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
	public class NotaFiscalVerMaisViewHolder : RecyclerView.ViewHolder
	{
		private readonly Action<EIndiceAcaoNotaFiscalFooterEnum> 	_itemClick;
		private BotaoPeltaro 										_btVerMais;
		
		private NotaFiscalVerMaisViewHolder(View itemView, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick)
		: base(itemView)
		{
			_itemClick = itemClick;

			ConfigurarBotaoVerMais(itemView);
		}

		private void ConfigurarBotaoVerMais(View itemView)
		{
			_btVerMais = itemView.FindViewById<BotaoPeltaro>(Resource.Id.bt_verMais);
			_btVerMais?.ConfigurarBotao("Ver mais", true);

			// Removing before adding leaves exactly one click handler on the button.
			_btVerMais.OnButtonClickListener -= BtVerMaisOnClick;
			_btVerMais.OnButtonClickListener += BtVerMaisOnClick;
		}

		/// <summary>
		/// The sender and event arguments are ignored; every click reports the same action.
		/// </summary>
		private void BtVerMaisOnClick(object sender, BotaoPeltaro.OnButtonClickArgs onButtonClickArgs) 
			=> _itemClick?.Invoke(EIndiceAcaoNotaFiscalFooterEnum.VerMais);

		public static NotaFiscalVerMaisViewHolder Criar(ViewGroup parent, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick)
		{
			var view = LayoutInflater.From(parent.Context)
				?.Inflate(Resource.Layout.cardview_nota_fiscal_ver_mais, parent, false);

			return new NotaFiscalVerMaisViewHolder(view, itemClick);
		}
	}
}
