/*
 * Footer row shown while another page loads; it only inflates the loading card, and instances are
 * made through Criar because the constructor is private.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
	public class NotaFiscalCarregandoFooterViewHolder : RecyclerView.ViewHolder
	{
		private NotaFiscalCarregandoFooterViewHolder(View itemView) : base(itemView)
		{
		}
		
		public static NotaFiscalCarregandoFooterViewHolder Criar(ViewGroup parent)
		{
			var view = LayoutInflater.From(parent.Context)
				?.Inflate(Resource.Layout.cardview_nota_fiscal_carregando, parent, false);

			return new NotaFiscalCarregandoFooterViewHolder(view);
		}
	}
}
