/*
 * Fetches the rows that link products to variation items for a grade. On the first call it runs
 * the grade-items use case for the aggregating product model and the given snapshot, then caches
 * the variations it returns. When the grade has exactly one variation, that variation's item ids
 * replace the caller's list. Otherwise the caller's ids are queried as given.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Produtos.Grades.V3.Gateways;
using Core.Pedidos.Modelo;

namespace Core.Produtos.Grades.V3.UseCases
{
    public class ObterProdutosGradePorVariacaoUseCase
    {
        private readonly IProdutoItemVariacaoGateway _produtoItemVariacaoGateway;
        private readonly ModeloProduto _modeloProdutoAgregador;
        private readonly IObterItensDeGradeV3UseCase _obterItensDeGradeV3UseCase;
        
        /// <summary>
        /// Filled on the first call and reused afterwards, including when a later call passes a
        /// different produtoGradeSnapshotID.
        /// </summary>
        private List<(Variacao, List<ItemVariacao>)> _variacoes;
        
        public ObterProdutosGradePorVariacaoUseCase(
            IProdutoItemVariacaoGateway produtoItemVariacaoGateway,
            ModeloProduto modeloProdutoAgregador,
            IObterItensDeGradeV3UseCase obterItensDeGradeV3UseCase)
        {
            _produtoItemVariacaoGateway = produtoItemVariacaoGateway;
            _modeloProdutoAgregador = modeloProdutoAgregador;
            _obterItensDeGradeV3UseCase = obterItensDeGradeV3UseCase;
        }

        public IEnumerable<ProdutoItemVariacao> ObterPorItemVariacaoIds(List<int> todosOsIdsItemVariacao, int? produtoGradeSnapshotID)
        {
            if (_variacoes == null)
                _variacoes = _obterItensDeGradeV3UseCase.Executar(_modeloProdutoAgregador, produtoGradeSnapshotID);

            if (_variacoes.Count == 1)
            {
                var itensVariacaoIds = _variacoes[0]
                    .Item2
                    .Select(item => item.ID)
                    .ToList();
                
                return _produtoItemVariacaoGateway.ObterPorItemVariacaoIds(itensVariacaoIds);
            }

            return _produtoItemVariacaoGateway.ObterPorItemVariacaoIds(todosOsIdsItemVariacao);
        }
    }
}
