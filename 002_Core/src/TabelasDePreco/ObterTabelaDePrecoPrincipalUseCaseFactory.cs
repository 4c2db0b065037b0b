/*
 * Adapts the product listing use case's Executar into the delegate, so the principal table is the
 * first active table left after collaborator restrictions.
 */
using Core.Colaboradores;
using Core.Produtos;

namespace Core.TabelasDePreco
{
    public static class ObterTabelaDePrecoPrincipalUseCaseFactory
    {
        public static ObterTabelaDePrecoPrincipalUseCase Make(int empresaId, IColaborador colaborador)
        {
            return new ObterTabelaDePrecoPrincipalUseCase(new ListarTabelasDePrecoParaProdutos(ListarTabelasDePrecoParaProdutosUsecaseFactory.Make(empresaId, colaborador).Executar));
        }
    }
}
