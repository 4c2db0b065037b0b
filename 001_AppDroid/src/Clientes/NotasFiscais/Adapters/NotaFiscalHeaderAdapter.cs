/*
 * Adapter with one fixed header row. The header holder shows no model data, so binding does
 * nothing.
 */
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NotasFiscais.ViewHolders;

namespace App.Droid.Clientes.NotasFiscais.Adapters
{
    public class NotaFiscalHeaderAdapter : RecyclerView.Adapter
    {
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Não faz nada
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            return NotaFiscalHeaderViewHolder.Criar(parent);
        }

        /// <summary>
        /// Constant count: the header is shown regardless of the data.
        /// </summary>
        public override int ItemCount => 1;
    }
}
