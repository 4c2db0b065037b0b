/*
 * Applies per-item discount and increase lists to an order inside RodarEmTransacao. For each item
 * it replaces the list, recomputes the final price from the table price and sets the ST rate. It
 * then recalculates the order's totals without saving.
 */
using System.Collections.Generic;
using Core.Impostos;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Calculos;

namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
    public static class AlterarDescontosEAcrescimosDoPedido
    {
        public static Pedido Executar(Pedido pedido, Dictionary<int, List<decimal>> descontosOuAcrescimosInformados)
        {
            return RodarEmTransacao.Executar(() =>
            {
                var calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);

                foreach (var itemPedido in pedido.Itens)
                {
                    // Items whose price was changed manually keep their discounts, price and ST
                    // untouched.
                    if (Core.Pedidos.Calculos
                        .ItemTevePrecoAlteradoManualmente
                        .Executar(itemPedido))
                        continue;
                    
                    // The dictionary must contain every non-skipped item ID; a missing key throws
                    // KeyNotFoundException out of the transaction lambda.
                    itemPedido.Descontos = descontosOuAcrescimosInformados[itemPedido.ID];
                    itemPedido.PrecoFinal = ObterNovoPrecoLiquido(itemPedido);

                    // Called with recalcular: false after the new price is set, so the ST rate is
                    // computed for the updated item.
                    var calculoAliquotaST = calcularAliquotaDeSTUsecase.Executar(pedido, itemPedido, recalcular: false);
                    itemPedido.ST = calculoAliquotaST.AliquotaST;

                }

                pedido.RecalcularCamposSemSalvar();
                return pedido;
            });
        }
        
        private static decimal ObterNovoPrecoLiquido(ItemPedido item)
        {
            // Sets PrecoFinal to the table price before ObterPrecoLiquidoDoItem runs, so the
            // item's previous final price is not the starting point.
            item.PrecoFinal = item.ProdutoPrecoTabela;
            var precoTotalDecimal = ObterPrecoLiquidoDoItem.Executar(item);
            // Negative results are clamped; e.g. -3.50 becomes 0, while 12.30 stays 12.30.
            return precoTotalDecimal <= decimal.Zero ? decimal.Zero : precoTotalDecimal;
        }
    }

}
