/*
 * Adapter for the added grade items. It keeps the list it is given, binds each position to an
 * ItensDeGradeAdicionadosViewHolder and creates every holder from the same card layout.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.RecyclerView.Widget;
using Core.Pedidos.Modelo.ItemPedido;

namespace App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados
{
    public class ItensDeGradeAdicionadosAdapter : RecyclerView.Adapter
    {
        private List<ModeloItemPedido> _itensDeGrade;

        public void AtualizarItens(List<ModeloItemPedido> itensDeGrade)
        {
            _itensDeGrade = itensDeGrade;
            // Redraws every row, since no difference from the previous list is computed.
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Holders of any other type are skipped without binding.
            if (!(holder is ItensDeGradeAdicionadosViewHolder itensDeGradeAdicionadosViewHolder))
            {
                return;
            }

            itensDeGradeAdicionadosViewHolder.AtualizarDados(_itensDeGrade[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ItensDeGradeAdicionadosViewHolder(
                LayoutInflater
                    .From(parent.Context)?
                    .Inflate(Resource.Layout.card_item_carrinho_agregador, parent, false));
        }

        /// <summary>
        /// A null list, whether before AtualizarItens or after being given null, counts as zero
        /// rows.
        /// </summary>
        public override int ItemCount => _itensDeGrade?.Count ?? 0;
    }
}
