/*
 * Empty-state row for the added-items list, whose button switches the screen to the add-products
 * tab through the given IAlterarAbaGradeV3.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Pedidos.GradeV3
{
    public class GradeV3JaAdicionadosEmptyStateViewHolder : RecyclerView.ViewHolder
    {
        public GradeV3JaAdicionadosEmptyStateViewHolder(View itemView, ViewGroup parent, IAlterarAbaGradeV3 alterarAbaGradeV3) : base(itemView)
        {
            var botaoAdicionarProdutos = itemView.FindViewById<Android.Widget.Button>(Resource.Id.grade_v3_empty_state_button);

            // The handler is attached once, when the holder is created.
            botaoAdicionarProdutos.Click += (_, _) =>
            {
                alterarAbaGradeV3.AlterarParaAba(AbaGradeV3.AbaAdicionarProdutos);
            };
        }
    }
}
