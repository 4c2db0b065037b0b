/*
 * Returns the first table the injected listing delegate gives for a product's represented company.
 * It throws TabelasPrecoInexistenteException when the delegate returns null or an empty list.
 */
using Core.Produtos;
using System.Linq;

namespace Core.TabelasDePreco
{
    public class ObterTabelaDePrecoPrincipalUseCase
    {
        private ListarTabelasDePrecoParaProdutos _useCase;

        public ObterTabelaDePrecoPrincipalUseCase(ListarTabelasDePrecoParaProdutos useCase)
        {
            _useCase = useCase;
        }

        public ITabelaPreco Executar(IProduto produto)
        {
            var tabelaDePreco = _useCase(produto.RepresentadaID)?.FirstOrDefault();

            if (tabelaDePreco == null)
            {
                throw new TabelasPrecoInexistenteException(produto);
            }

            return tabelaDePreco;
        }
    }
}
