/*
 * Computes the policy rules a new item would get in the order. The order is prepared with the new
 * item and run through the discount calculator, and the item is found again in the result by its
 * ID; Executar returns just that item's applied rules.
 */
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Usecases
{
    public class ObterDescontosDePoliticaDoNovoItemDoPedido
    {
        private readonly PrepararPedidoParaACalculadoraDeDescontos _prepararPedidoParaACalculadoraDeDescontos;
        private readonly CalculadoraDeDesconto _calculadoraDeDesconto;
        public ObterDescontosDePoliticaDoNovoItemDoPedido(PrepararPedidoParaACalculadoraDeDescontos prepararPedidoParaACalculadoraDeDescontos, CalculadoraDeDesconto calculadoraDeDesconto)
        {
            _prepararPedidoParaACalculadoraDeDescontos = prepararPedidoParaACalculadoraDeDescontos;
            _calculadoraDeDesconto = calculadoraDeDesconto;
        }
        public IEnumerable<IRegraItemPedido> Executar(IPedido pedidoOriginal, IItemPedido novoItem)
        {
            var itemPedidoAtualizado = ExecutarObterItemPedidoAtualizado(pedidoOriginal, novoItem);
            // Null when the item isn't among the calculator's output items.
            return itemPedidoAtualizado?.RegrasItemPedidoPolitica;
        }

        public IItemPedido ExecutarObterItemPedidoAtualizado(IPedido pedidoOriginal, IItemPedido novoItem)
        {
            var pedidoPreparado = _prepararPedidoParaACalculadoraDeDescontos.Executar(pedidoOriginal, novoItem);
            // The evaluated rules are discarded; only the updated order is used.
            var (pedido, _) = _calculadoraDeDesconto.ProcessarPoliticas(pedidoPreparado.PoliticasDoPedido, pedidoPreparado);

            return pedido.Itens.FirstOrDefault(item => item.ID == novoItem.ID);
        }
    }
}
