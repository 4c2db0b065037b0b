/*
 * Holder for the reprovado row: Criar inflates item_limite_credito_reprovado without attaching it
 * to the parent, and Configurar writes the item's Texto into the description view. The adapter
 * creates it only for LimiteCreditoReprovadoItem positions.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.LimiteDeCredito.Models;

namespace App.Droid.Clientes.LimiteDeCredito.ViewHolders
{
    public class LimiteCreditoReprovadoHolder : RecyclerView.ViewHolder
    {
        private readonly Android.Widget.TextView _tvDescricao;

        public LimiteCreditoReprovadoHolder(View itemView) : base(itemView)
        {
            _tvDescricao = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.tvDescricao);
        }

        public static LimiteCreditoReprovadoHolder Criar(ViewGroup parent)
        {
            return new LimiteCreditoReprovadoHolder(LayoutInflater.From(parent.Context)?
                .Inflate(Resource.Layout.item_limite_credito_reprovado, parent, false));
        }

        public void Configurar(LimiteCreditoReprovadoItem item)
        {
            _tvDescricao.Text = item.Texto;
        }
    }
}
