/*
 * Gives a product's total stock. A product that does not use grade V3 reports its own adjusted
 * balance. Otherwise the adjusted balances of the products the gateway returns for it as
 * aggregator are summed. The async variant runs the same work through AppTask.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;
using Core.Produtos;

namespace Core.Pedidos.Modelo.UseCases
{
    public class ObterEstoqueTotalDoProdutoUseCase
    {
        private readonly IProdutoGateway _produtoGateway;

        public ObterEstoqueTotalDoProdutoUseCase(IProdutoGateway produtoGateway)
        {
            _produtoGateway = produtoGateway;
        }
        
        public decimal Executar(Produto produto)
        {
            // Non-grade-V3 products answer directly without touching the gateway.
            if (!produto.UsaGradeV3())
                return produto.SaldoEstoqueAjustado;

            var produtos = _produtoGateway.BuscarProdutosSomenteComSaldoEstoquePorProdutoAgregadorId(produto.ID);
            
            // Sums adjusted balances of the returned products; an empty result gives 0.
            return produtos.Sum(p => p.SaldoEstoqueAjustado);
        }
        
        public async Task<decimal> ExecutarAsync(Produto produto)
        {
            // Runs the synchronous calculation on AppTask and awaits it, so the result matches
            // Executar.
            return await AppTask.Run(() => Executar(produto));
        }
    }
    
    public static class ObterEstoqueTotalDoProdutoUseCaseFactory
    {
        public static ObterEstoqueTotalDoProdutoUseCase Make(IProdutoGateway produtoGateway)
        {
            return new ObterEstoqueTotalDoProdutoUseCase(produtoGateway);
        }
    }
}
