/*
 * Row holder for one added grade item, showing its product name, net price with currency and
 * formatted quantity. It looks up the three text views once and fills them from the given model on
 * each bind.
 */
using Android.Animation;
using Android.Graphics;
using Android.Opengl;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.Pedidos.Modelo.ItemPedido;

namespace App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados
{
    using Android.Widget;

    public class ItensDeGradeAdicionadosViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextView _itemNome;
        private readonly TextView _itemPreco;
        private readonly TextView _itemQuantidade;

        public ItensDeGradeAdicionadosViewHolder(View itemView) : base(itemView)
        {
            _itemNome = itemView.FindViewById<TextView>(Resource.Id.item_nome);
            _itemPreco = itemView.FindViewById<TextView>(Resource.Id.item_preco);
            _itemQuantidade = itemView.FindViewById<TextView>(Resource.Id.item_quantidade);
        }

        /// <summary>
        /// All three fields are overwritten on every bind, so nothing from a previously bound item
        /// remains.
        /// </summary>
        public void AtualizarDados(ModeloItemPedido modeloItemPedido)
        {
            _itemNome.Text = modeloItemPedido.ProdutoNome;
            _itemPreco.Text = modeloItemPedido.PrecoLiquidoFormatadoComMoeda;
            _itemQuantidade.Text = modeloItemPedido.QuantidadeFormatada;
        }
    }
}
