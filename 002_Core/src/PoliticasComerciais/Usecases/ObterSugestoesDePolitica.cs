/*
 * Works out which policy rules could be suggested for a new item in an order. The order is
 * prepared with the item and run through the discount calculator. The rules applied to the item in
 * the updated order and the rules evaluated for it then go to CalculadoraDeSugestoes, which picks
 * the suggestible ones. ExecutarAsync runs the same work through AppTask.Run.
 */
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.PoliticasComerciais.Usecases
{
    public class ObterSugestoesDePolitica
    {
        private readonly PrepararPedidoParaACalculadoraDeDescontos _prepararPedidoParaACalculadoraDeDescontos;
        private readonly CalculadoraDeDesconto _calculadoraDeDesconto;
        public ObterSugestoesDePolitica(PrepararPedidoParaACalculadoraDeDescontos prepararPedidoParaACalculadoraDeDescontos, CalculadoraDeDesconto calculadoraDeDesconto)
        {
            _prepararPedidoParaACalculadoraDeDescontos = prepararPedidoParaACalculadoraDeDescontos;
            _calculadoraDeDesconto = calculadoraDeDesconto;
        }
        public IEnumerable<RegraAvaliada> Executar(IPedido pedidoOriginal, IItemPedido novoItem)
        {
            var (regrasAplicadas, regrasAvaliadas) = ObterRegrasDoItemDoPedido(pedidoOriginal, novoItem);

            return FiltrarRegrasAvaliadasSugeriveis(regrasAplicadas, regrasAvaliadas);
        }

        public async Task<IEnumerable<RegraAvaliada>> ExecutarAsync(IPedido pedidoOriginal, IItemPedido novoItem)
        {
            return await AppTask.Run(() => Executar(pedidoOriginal, novoItem));
        }
        
        private (IEnumerable<IRegraItemPedido> regrasAplicadas, IEnumerable<RegraAvaliada> regrasAvaliadas) ObterRegrasDoItemDoPedido(IPedido pedidoOriginal, IItemPedido novoItem)
        {
            var pedidoPreparado = _prepararPedidoParaACalculadoraDeDescontos.Executar(pedidoOriginal, novoItem);

            var (pedidoAtualizado, regrasAvaliadas) = _calculadoraDeDesconto.ProcessarPoliticas(pedidoPreparado.PoliticasDoPedido, pedidoPreparado);

            // Applied rules come from the updated order's copy of the item, found by ID, not from
            // novoItem.
            var regrasAplicadas = ObterRegrasAplicadasDoItemDoPedido(pedidoAtualizado, novoItem);

            // No evaluated rules for the item means an empty array goes to the filter.
            if (!regrasAvaliadas.PossuiRegrasAvaliadasDoItemPedido(novoItem)) {
                return (regrasAplicadas, regrasAvaliadas: new RegraAvaliada[0]);
            }

            var regrasAvaliadasItem = regrasAvaliadas[novoItem];

            return (regrasAplicadas, regrasAvaliadasItem);
        }
        private IEnumerable<IRegraItemPedido> ObterRegrasAplicadasDoItemDoPedido(IPedido pedido, IItemPedido item)
        {
            var itemPedido = pedido.Itens.FirstOrDefault(i => i.ID == item.ID);

            // Empty when the item is missing from the updated order or has no rules list, so the
            // applied list passed on is never null.
            return itemPedido?.RegrasItemPedidoPolitica ?? new IRegraItemPedido[0];
        }
        private IEnumerable<RegraAvaliada> FiltrarRegrasAvaliadasSugeriveis(IEnumerable<IRegraItemPedido> regrasAplicadas, IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            return CalculadoraDeSugestoes.ObterRegrasSugeriveis(regrasAplicadas, regrasAvaliadas);
        }

    }
}
