/*
 * Fixed header row at the top of the invoice list, with a title and an information card about
 * which invoices the app shows. Both texts are set once in the constructor and there is no bind
 * method, so every bind shows the same content.
 */
using Android.Views;
using Android.Widget;
using App.Droid.Utils.Componentes;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
	public class NotaFiscalHeaderViewHolder : RecyclerView.ViewHolder
	{
		private readonly TextView 			_tvNotasFiscais;
		private readonly InfoMessageCard 	_imMensagem;
		
		private NotaFiscalHeaderViewHolder(View itemView)
		: base(itemView)
		{
			_tvNotasFiscais = itemView.FindViewById<TextView>(Resource.Id.tv_notasFiscais);
			_imMensagem = itemView.FindViewById<InfoMessageCard>(Resource.Id.im_mensagem);
			
			_tvNotasFiscais.Text = "Notas Fiscais";
			_imMensagem.ConfigurarMensagem("No aplicativo são exibidas as Notas Fiscais emitidas nos últimos 6 meses. Acesse o Peltaro pelo computador para visualizar pedidos anteriores a este período.");
		}
		
		public static NotaFiscalHeaderViewHolder Criar(ViewGroup parent)
		{
			var view = LayoutInflater.From(parent.Context)
				?.Inflate(Resource.Layout.cardview_nota_fiscal_header, parent, false);

			return new NotaFiscalHeaderViewHolder(view);
		}
	}
}
