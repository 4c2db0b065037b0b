/*
 * Validates an order in two stages and throws at the first failing stage. The profitability check
 * runs first, then the minimum order value of the payment condition. Both use cases and the
 * payment condition gateway are injected, and the factory supplies them for the logged-in company.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos.Calculos;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.Pedidos
{
    public class ValidarIntegridadeDoPedido
    {
        private readonly VerificarValorMinimoCondicaoDePagamentoUsecase _valorMinimoCondicaoDePagamentoUsecase;
        private readonly ValidarBloqueioDeRentabilidadeRuimUsecase _validarBloqueioDeRentabilidadeRuimUsecase;
        private readonly ICondicaoPagamentoGateway _condicaoPagamentoGateway;

        public ValidarIntegridadeDoPedido(
            VerificarValorMinimoCondicaoDePagamentoUsecase valorMinimoCondicaoDePagamentoUsecase,
            ValidarBloqueioDeRentabilidadeRuimUsecase validarBloqueioDeRentabilidadeRuimUsecase,
            ICondicaoPagamentoGateway condicaoPagamentoGateway)
        {
            _valorMinimoCondicaoDePagamentoUsecase = valorMinimoCondicaoDePagamentoUsecase;
            _validarBloqueioDeRentabilidadeRuimUsecase = validarBloqueioDeRentabilidadeRuimUsecase;
            _condicaoPagamentoGateway = condicaoPagamentoGateway;
        }

        public void Executar(IPedido pedido)
        {
            // The profitability check runs first, so an order failing both checks reports only the
            // profitability exception.
            ValidarRentabilidadesDosItensDoPedido(pedido);

            ValidarValorMinimoDaCondicaoDePagamento(pedido);
        }

        /// <summary>
        /// Checks every item before throwing, so the exception lists all low-profitability items at
        /// once instead of only the first.
        /// </summary>
        private void ValidarRentabilidadesDosItensDoPedido(IPedido pedido)
        {
            var informacaoDosItensComRentabilidadeRuim = new List<InformacoesDoItemComRentabilidadeRuim>();

            foreach (var itemPedido in pedido.Itens)
            {
                var itemComRentabilidadeRuim = _validarBloqueioDeRentabilidadeRuimUsecase.Executar(pedido.ID, itemPedido);

                if (itemComRentabilidadeRuim)
                {
                    informacaoDosItensComRentabilidadeRuim.Add(ObterInformacaoDoItemComRentabilidadeRuim(itemPedido));
                }
            }

            if (informacaoDosItensComRentabilidadeRuim.Count > 0)
            {
                throw new BloqueioDeItensComRentabilidadeRuimException(informacaoDosItensComRentabilidadeRuim);
            }
        }

        private static InformacoesDoItemComRentabilidadeRuim ObterInformacaoDoItemComRentabilidadeRuim(IItemPedido itemPedido)
        {
            // Carries the product code, name and discounts of the item into the exception data.
            return new InformacoesDoItemComRentabilidadeRuim(itemPedido.ProdutoCodigo, itemPedido.ProdutoNome, itemPedido.Descontos);
        }

        private void ValidarValorMinimoDaCondicaoDePagamento(IPedido pedido)
        {
            // An id of zero or less means no payment condition is set, so there is no minimum to
            // enforce.
            if (pedido.CondicaoPagamentoID <= 0)
            {
                return;
            }

            ICondicaoPagamento condicaoPagamento = _condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(pedido.CondicaoPagamentoID);

            // The use case returns true when the total meets the minimum, and the result is
            // negated here. The total comes from ObterTotalEmProdutos.DosItens over the items, not
            // from pedido.Total.
            bool totalPedidoMenorQueValorMinimoDaCondicaoDePagamento = !_valorMinimoCondicaoDePagamentoUsecase.Executar(
                ObterTotalEmProdutos.DosItens(pedido.Itens),
                condicaoPagamento.ValorMinimo);

            if (totalPedidoMenorQueValorMinimoDaCondicaoDePagamento)
            {
                throw new TotalDoPedidoMenorQueValorMinimoDaCondicaoDePagamentoException(
                    condicaoPagamento.ValorMinimo.GetValueOrDefault(),
                    condicaoPagamento.Nome);
            }
        }
    }
}
