/*
 * Recomputes an order from the policies already attached to it. The order is first prepared as a
 * copy for the discount calculator, and the calculator applies the policies to that copy.
 * Profitability and total are then recomputed on the result. The calculator's output object is
 * what gets returned, not pedidoOriginal.
 */
using Core.Pedidos;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.Calculos;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Usecases
{
    public class AtualizarPoliticasDeDescontoDoPedido
    {
        private readonly PrepararPedidoParaACalculadoraDeDescontos _prepararPedidoParaACalculadoraDeDescontos;
        private readonly CalculadoraDeDesconto _calculadoraDeDesconto;
        private readonly DeterminarRentabilidadeDoPedidoUsecase _determinarRentabilidadeDoPedidoUsecase;

        public AtualizarPoliticasDeDescontoDoPedido(
            PrepararPedidoParaACalculadoraDeDescontos prepararPedidoParaACalculadoraDeDescontos,
            CalculadoraDeDesconto calculadoraDeDesconto,
            DeterminarRentabilidadeDoPedidoUsecase determinarRentabilidadeDoPedidoUsecase)
        {
            _prepararPedidoParaACalculadoraDeDescontos = prepararPedidoParaACalculadoraDeDescontos;
            _calculadoraDeDesconto = calculadoraDeDesconto;
            _determinarRentabilidadeDoPedidoUsecase = determinarRentabilidadeDoPedidoUsecase;
        }

        public IPedido Executar(IPedido pedidoOriginal)
        {
            // Uses PoliticasDoPedido as already loaded on the order; policies are not fetched
            // again.
            return AtualizarPedido(pedidoOriginal, pedidoOriginal.PoliticasDoPedido);
        }


        private IPedido AtualizarPedido(IPedido pedidoOriginal, List<PoliticaDeDescontoStruct> politicas)
        {
            var pedidoCopia = ObterPedidoAtualizadoPorPoliticas(pedidoOriginal, politicas);
            // Profitability and total are both taken from the items the calculator just updated,
            // so they reflect the policies just applied. The profitability result is explicitly
            // converted to int.
            pedidoCopia.Rentabilidade = (int)_determinarRentabilidadeDoPedidoUsecase.Executar(pedidoCopia.Itens, pedidoCopia.ConfiguracaoRentabilidadeID);
            pedidoCopia.Total = ObterTotal.DoPedido(pedidoCopia);
            return pedidoCopia;
        }

        private IPedido ObterPedidoAtualizadoPorPoliticas(IPedido pedidoOriginal, List<PoliticaDeDescontoStruct> politicas)
        {
            // null is passed as the second argument. Item1 of the calculator's tuple is taken as
            // the updated order, and any other tuple members are discarded.
            var pedidoCopiaParaOProcessamento = _prepararPedidoParaACalculadoraDeDescontos.Executar(pedidoOriginal, null);
            return _calculadoraDeDesconto.ProcessarPoliticas(politicas, pedidoCopiaParaOProcessamento).Item1;
        }

    }
}
