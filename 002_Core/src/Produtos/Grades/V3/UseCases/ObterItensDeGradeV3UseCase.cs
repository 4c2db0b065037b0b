/*
 * Builds the variation choices shown for a grade product. From a grade snapshot it gets the
 * related product IDs, then the variation items linked to those products, then the variations
 * those items belong to. Items are sorted with common sizes first and grouped per variation, and
 * the groups are ordered by the variation's Ordem. All data comes from the four gateways passed to
 * the constructor.
 */
using Core.Pedidos.Modelo;
using Core.Produtos.Grades.V3.Gateways;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos.Grades.V3.UseCases
{
    public class ObterItensDeGradeV3UseCase : IObterItensDeGradeV3UseCase
    {
        private readonly IProdutoItemVariacaoGateway _produtoItemVariacaoGateway;
        private readonly IItemVariacaoGateway _itemVariacaoGateway;
        private readonly IVariacaoGateway _variacaoGateway;
        private readonly IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway;

        public ObterItensDeGradeV3UseCase(
            IVariacaoGateway variacaoGateway,
            IItemVariacaoGateway itemVariacaoGateway,
            IProdutoItemVariacaoGateway produtoItemVariacaoGateway,
            IProdutoGradeSnapshotGateway produtoGradeSnapshotGateway)
        {
            _variacaoGateway = variacaoGateway;
            _itemVariacaoGateway = itemVariacaoGateway;
            _produtoItemVariacaoGateway = produtoItemVariacaoGateway;
            _produtoGradeSnapshotGateway = produtoGradeSnapshotGateway;
        }

        /// <summary>
        /// Only products of type "A" have variation choices; any other type, or a snapshot with no
        /// linked items, gives an empty list. The result keeps the order built in
        /// ObterApartirDoProdutoAgregador, including the first group.
        /// </summary>
        public List<(Variacao, List<ItemVariacao>)> Executar(ModeloProduto produto, int? produtoGradeSnapshotID)
        {
            if (produto.Tipo != "A")
            {
                return new List<(Variacao, List<ItemVariacao>)>(0);
            }

            var variacoesParaSelecao = ObterApartirDoProdutoAgregador(produtoGradeSnapshotID);

            if (!variacoesParaSelecao.Any())
            {
                return new List<(Variacao, List<ItemVariacao>)>(0);
            }

            var variacoesFormatadasParaUiEscolha = new List<(Variacao, List<ItemVariacao>)>();
            AdicionaPrimeiraVariacao(variacoesFormatadasParaUiEscolha, variacoesParaSelecao[0]);

            for (int i = 1; i < variacoesParaSelecao.Count; i++)
            {
                variacoesFormatadasParaUiEscolha.Add(variacoesParaSelecao[i]);
            }

            return variacoesFormatadasParaUiEscolha;
        }

        private void AdicionaPrimeiraVariacao(
            List<(Variacao, List<ItemVariacao>)> variacoesFormatadasParaUiEscolha,
            (Variacao, List<ItemVariacao>) primeiraVariacao)
        {
            variacoesFormatadasParaUiEscolha.Add(primeiraVariacao);
        }

        private bool NenhumItemVariacaoFoiSelecionadoNaVariacaoAnterior(int variacaoId, Dictionary<int, List<int>> variacoesSelecionadas)
        {
            return !variacoesSelecionadas.Keys.Contains(variacaoId);
        }

        private List<(Variacao, List<ItemVariacao>)> ObterApartirDoProdutoAgregador(int? produtoGradeSnapshotID)
        {
            var produtosProdutoGradeRelacionados = ObterProdutoGrades(produtoGradeSnapshotID);
            var variacoes = _variacaoGateway.Obter().ToList();

            var variacoesIdsFilhos = _produtoItemVariacaoGateway
                                .ObterPorProdutoIds(produtosProdutoGradeRelacionados)
                                .Select(item => item.ItemVariacaoId)
                                .ToList();

            List<ItemVariacao> todasAsVariacoesTiposDeItensRelacionadoAosProdutos = _itemVariacaoGateway
                                .Obter(variacoesIdsFilhos)
                                .ToList();

            // The sort must happen before grouping. GroupBy keeps element order inside each group
            // and orders groups by first appearance, so each group's items come out already
            // sorted.
            todasAsVariacoesTiposDeItensRelacionadoAosProdutos.Sort(OrdenarItensVariacao);

            // Each group pairs its items with the Variacao of the same ID, or with null if the
            // variation list does not contain it. Ordering by the nullable Ordem puts such null
            // groups first.
            List<(Variacao, List<ItemVariacao>)> variacoesTiposDeItensRelacionadoAosProdutos = todasAsVariacoesTiposDeItensRelacionadoAosProdutos
                .GroupBy(
                    itemVariacao => itemVariacao.VariacaoId,
                    (id, group) => (
                        variacoes.FirstOrDefault(variacao => variacao.ID == id),
                        group.ToList()))
                .OrderBy(variacao => variacao.Item1?.Ordem)
                .ToList();

            return variacoesTiposDeItensRelacionadoAosProdutos;
        }

        /// <summary>
        /// Names are upper-cased and looked up in TamanhosComunsOrdenados. Two listed names compare
        /// by their index difference, so indices 1 and 4 give -3. A listed name comes before any
        /// unlisted name, and unlisted names compare case-insensitively.
        /// </summary>
        private static int OrdenarItensVariacao(ItemVariacao itemVariacaoA, ItemVariacao itemVariacaoB)
        {
            var indicePriorizadoA = Array.IndexOf(Pedidos.Modelo.ModeloPedidoConstants.TamanhosComunsOrdenados, itemVariacaoA.Nome.ToUpper());
            var indicePriorizadoB = Array.IndexOf(Pedidos.Modelo.ModeloPedidoConstants.TamanhosComunsOrdenados, itemVariacaoB.Nome.ToUpper());

            bool ambosSaoPriorizados = indicePriorizadoA >= 0 && indicePriorizadoB >= 0;
            bool aEhPriorizadoMasBNao = indicePriorizadoA >= 0 && indicePriorizadoB < 0;
            bool bEhPriorizadoMasANao = indicePriorizadoB >= 0 && indicePriorizadoA < 0;

            if (ambosSaoPriorizados)
            {
                return indicePriorizadoA - indicePriorizadoB;
            }
            else if (aEhPriorizadoMasBNao)
            {
                return -1;
            }
            else if (bEhPriorizadoMasANao)
            {
                return 1;
            }

            return string.Compare(itemVariacaoA.Nome, itemVariacaoB.Nome, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing snapshot yields no product IDs. Otherwise every grade product in the snapshot
        /// is returned, active or not.
        /// </summary>
        private List<int> ObterProdutoGrades(int? produtoGradeSnapshotID)
        {
            var produtoGradeSnapShot = _produtoGradeSnapshotGateway.ObterPorSnapshotId(produtoGradeSnapshotID);

            if (produtoGradeSnapShot == null)
            {
                return new List<int>(0);
            }

            return produtoGradeSnapShot.ProdutoGradesIds;
        }
    }
}
