/*
 * Before discount percentages are applied, recomputes what each item's price would become and
 * totals the products. If that total falls below the minimum value of the order's payment
 * condition, the presenter is warned. Items with manually changed prices keep their current price.
 * Nothing is written back to the order; the only effect is the presenter call.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos.Calculos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaAdicaoDeDescontoUsecase
    {
        private readonly ICondicaoPagamentoGateway _gateway;
        private readonly VerificarValorMinimoCondicaoDePagamentoUsecase _verificarValorMinimoCondicaoDePagamentoUsecase;
        private readonly IValidarValorMinimoPresenter _presenter;

        public ValidarValorMinimoNaAdicaoDeDescontoUsecase(ICondicaoPagamentoGateway gateway, VerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase, IValidarValorMinimoPresenter presenter)
        {
            _gateway = gateway;
            _verificarValorMinimoCondicaoDePagamentoUsecase = verificarValorMinimoCondicaoDePagamentoUsecase;
            _presenter = presenter;
        }

        public void Executar(int condicaoDePagamentoId, List<decimal> descontos, IPedido pedido, bool adicionarDescontos)
        {
            // With no payment condition (ID 0 or less) or an empty discount list, nothing is
            // checked and the gateway is not called.
            if(condicaoDePagamentoId > 0 && descontos.Count > 0)
            {
                List<IItemPedido> itensPedidoComNovaListaDescontos = ObterListaDeItensComDescontosAtualizada(pedido.Itens, descontos, adicionarDescontos);

                var condicaoDePagamento = _gateway.BuscarCondicaoDePagamentoPorID(condicaoDePagamentoId);

                decimal totalSemIPIST = ObterTotalEmProdutos.DosItens(itensPedidoComNovaListaDescontos);

                if (!_verificarValorMinimoCondicaoDePagamentoUsecase.Executar(totalSemIPIST, condicaoDePagamento.ValorMinimo))
                {
                    // The checker returns false only when ValorMinimo has a value, so reading
                    // Value here does not throw.
                    _presenter.ApresentarCondicaoPagamentoInvalida(condicaoDePagamento.Nome, condicaoDePagamento.ValorMinimo.Value);
                }
            }
        }

        private List<IItemPedido> ObterListaDeItensComDescontosAtualizada(List<IItemPedido> itens, List<decimal> novosDescontos, bool adicionarDescontos)
        {
            // Items whose price was changed by hand are kept as they are, so their current price
            // counts toward the total unchanged.
            return itens.Select(itemPedido => ItemTevePrecoAlteradoManualmente.Executar(itemPedido) ? itemPedido : ObterItemAtualizado(itemPedido, novosDescontos, adicionarDescontos)).ToList();
        }

        private IItemPedido ObterItemAtualizado(IItemPedido itemPedido, List<decimal> novosDescontos, bool adicionarDescontos)
        {
            // Works on a copy, so the AddRange and Add below leave the caller's discount list
            // untouched.
            var descontosAtualizados = novosDescontos.Select(desconto => desconto).ToList();
            // When adding, the item's existing discounts follow the new ones; otherwise the new
            // ones replace them. The promotion discount is appended in both cases.
            if (adicionarDescontos)
            {
                descontosAtualizados.AddRange(itemPedido.Descontos);
            }

            var desconto = new DescontoEntity();

            var percentualDescontoPromo = desconto.CalcularSomenteOsDescontoDePromocaoDoItem(itemPedido);

            descontosAtualizados.Add(percentualDescontoPromo);

            var percentualDesconto = desconto.SomarPercentuaisDeDesconto(descontosAtualizados);

            var novoPreco = desconto.CalcularPrecoAPartirDoPercentualDeDesconto(itemPedido.ProdutoPrecoTabela, percentualDesconto);

            // The returned item holds only the quantity and the recomputed price.
            return new ItemPedidoStruct(itemPedido.Quantidade, novoPreco);
        }
    }
}
