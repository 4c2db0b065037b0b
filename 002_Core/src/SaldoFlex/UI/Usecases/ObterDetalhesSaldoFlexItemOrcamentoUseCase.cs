/*
 * Fills the item flex dialog in two ways. The obsolete IItemPedido path recomputes the order's
 * totals first. The ModeloPedido path reads the values straight from the model.
 */
using System;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterDetalhesSaldoFlexItemOrcamentoUseCase
    {
        [Obsolete("Utilizar Executar(ModeloPedido modeloPedido, ModeloItemPedido modeloItemPedido)")]
        public static DialogDetalhesSaldoFlexItemOrcamentoViewState Executar(IItemPedido itemPedido)
        {
            var pedido = itemPedido.Pedido;

            // Recomputes every item's and the order's totals before reading them; pedido and
            // itemPedido.Pedido are the same object.
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(itemPedido.Pedido);
            var empresaId = pedido.EmpresaID;

            return new DialogDetalhesSaldoFlexItemOrcamentoViewState
            {
                SaldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(empresaId, pedido.RepresentadaID, pedido.CriadorID),
                SaldoDosDemaisItens = ObterSaldoFlexDosDemaisItensDoPedidoUsecase.Executar(pedido, itemPedido),
                SaldoDoItem = itemPedido.TotalSaldoFlex.GetValueOrDefault(),
                SaldoPrevisto = ObterSaldoFlexPrevistoAposGerarPedidoUseCase.Executar(pedido)
            };
        }
        
        /// <summary>
        /// No recalculation here; the item's flex comes from SaldoFlexDoItem on the model.
        /// </summary>
        public static DialogDetalhesSaldoFlexItemOrcamentoViewState Executar(ModeloPedido modeloPedido, ModeloItemPedido modeloItemPedido)
        {
            return new DialogDetalhesSaldoFlexItemOrcamentoViewState
            {
                SaldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(modeloPedido.EmpresaId, modeloPedido.Representada.Id, modeloPedido.CriadorId),
                SaldoDosDemaisItens = ObterSaldoFlexDosDemaisItensDoPedidoUsecase.Executar(modeloPedido, modeloItemPedido),
                SaldoDoItem = modeloPedido.SaldoFlexDoItem(modeloItemPedido),
                SaldoPrevisto = ObterSaldoFlexPrevistoAposGerarPedidoUseCase.Executar(modeloPedido)
            };
        }
    }
}
