/*
 * Holds the formatted order totals shown on the product catalog screen and checks a product's
 * stock. AtualizarSubtotal recomputes the value and quantity totals from the order's items, and
 * AtualizarSaldoFlex recomputes the flex balance. AtualizarDadosComModelo instead copies all four
 * already computed values from a ModeloPedido. The constructor reads the logged company from the
 * session to build the stock lookup, so a company must be logged in before construction.
 */
using System.Linq;
using Core.CasasDecimais;
using Core.Produtos;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.UI;
using Core.Pedidos.Modelo;
using Core.Pedidos.Calculos;
using Core.Pedidos.Modelo.UseCases;

namespace Core.Pedidos.CatalogoProdutos
{
    public class CatalogoProdutosViewModel
    {
        private readonly ObterEstoqueTotalDoProdutoUseCase _obterEstoqueTotalDoProdutoUseCase;

        public decimal TotalSaldoFlex { get; private set; }
        /// <summary>
        /// Has no initializer, so it stays null until AtualizarSaldoFlex or AtualizarDadosComModelo
        /// runs, unlike the two strings below, which start empty.
        /// </summary>
        public string TotalSaldoFlexFormatado { get; private set; }
        public string ValorTotal { get; private set; } = string.Empty;
        public string QuantidadeTotal { get; private set; } = string.Empty;

        public CatalogoProdutosViewModel()
        {
            var produtoGateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _obterEstoqueTotalDoProdutoUseCase = ObterEstoqueTotalDoProdutoUseCaseFactory.Make(produtoGateway);
        }

        public void AtualizarSubtotal(IPedido pedido)
        {
            ValorTotal = ObterValorTotal(pedido);
            QuantidadeTotal = ObterQuantidadeTotal(pedido);
        }

        private static string ObterValorTotal(IPedido pedido)
        {
            var totalDosItens = Core.Pedidos.Calculos.ObterTotal.DosItens(pedido.Itens);
            return CamposDoPedido.TotalDoPedido.ApresentarComMoeda(totalDosItens);
        }

        private static string ObterQuantidadeTotal(IPedido pedido)
        {
            // Sums the raw item quantities; an order with no items gives 0, which is then
            // formatted like any other total.
            var quantidadeTotalSemIdentacao = pedido.Itens.Sum(itemPedido => itemPedido.Quantidade);
            return CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeTotalSemIdentacao);
        }

        public void AtualizarSaldoFlex(IPedido pedido)
        {
            TotalSaldoFlex = ObterTotalSaldoFlexNoPedidoUseCase.Executar(pedido);
            TotalSaldoFlexFormatado = ApresentarValorMonetarioComMoeda.Executar(TotalSaldoFlex);
        }

        public void AtualizarDadosComModelo(ModeloPedido modeloPedido)
        {
            ValorTotal = modeloPedido.ValorTotalFormatado;
            QuantidadeTotal = modeloPedido.QuantidadeTotalFormatada;
            TotalSaldoFlex = modeloPedido.TotalSaldoFlex;
            TotalSaldoFlexFormatado = modeloPedido.TotalSaldoFlexFormatado;
        }

        public decimal ObterEstoqueDoProduto(Produto produto)
        {
            return _obterEstoqueTotalDoProdutoUseCase.Executar(produto);
        }

        /// <summary>
        /// Stock counts as available when the wanted quantity does not exceed it: 5 against 5 gives
        /// true, 5.5 against 5 gives false.
        /// </summary>
        public bool VerificarSeProdutoPossuiEstoqueDisponivel(decimal quantidadeAtual, decimal estoqueDoProduto)
        {
            return quantidadeAtual <= estoqueDoProduto;
        }
    }
}
