/*
 * Holder for the supplier-company row. Criar inflates item_limite_credito_empresa_fornecedora
 * without attaching it to the parent, as RecyclerView expects, and keeps the company-name view
 * found in it. Configurar copies the item's Texto into that view. The adapter creates this holder
 * only for LimiteCreditoEmpresaFornecedoraItem positions.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.LimiteDeCredito.Models;

namespace App.Droid.Clientes.LimiteDeCredito.ViewHolders
{
    public class LimiteCreditoEmpresaFornecedoraHolder : RecyclerView.ViewHolder
    {
        private readonly Android.Widget.TextView _tvNomeEmpresa;

        public LimiteCreditoEmpresaFornecedoraHolder(View itemView) : base(itemView)
        {
            _tvNomeEmpresa = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.tvNomeEmpresa);
        }

        public static LimiteCreditoEmpresaFornecedoraHolder Criar(ViewGroup parent)
        {
            return new LimiteCreditoEmpresaFornecedoraHolder(LayoutInflater.From(parent.Context)?
                .Inflate(Resource.Layout.item_limite_credito_empresa_fornecedora, parent, false));
        }

        public void Configurar(LimiteCreditoEmpresaFornecedoraItem item)
        {
            _tvNomeEmpresa.Text = item.Texto;
        }
    }
}
