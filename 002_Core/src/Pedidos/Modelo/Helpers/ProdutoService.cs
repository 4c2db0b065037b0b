/*
 * ProdutoService builds display text for grade products from three lists it receives already
 * loaded, with no further queries. It first filters the product-to-variation-item links for one
 * product. It then resolves each link to its variation item, and for names also to that item's
 * variation. First throws if a link points to an item or variation absent from the lists.
 */
using Core.Produtos.Grades.V3;
using Core.Produtos.Grades.V3.Gateways;
using System.Linq;
using System.Collections.Generic;

namespace Core.Pedidos.Modelo.Helpers
{
    public class ProdutoService
    {
        private readonly List<ProdutoItemVariacao> _produtoItemVariacoes;
        private readonly List<ItemVariacao> _itemVariacoes;
        private readonly List<Variacao> _variacoes;

        public ProdutoService(
            List<ProdutoItemVariacao> produtoItemVariacoes,
            List<ItemVariacao> itemVariacoes,
            List<Variacao> variacoes
        )
        {
            _produtoItemVariacoes = produtoItemVariacoes;
            _itemVariacoes = itemVariacoes;
            _variacoes = variacoes;
        }

        /// <summary>
        /// Names are ordered by their variation's Ordem and joined with " • ". For example, "Azul"
        /// (Ordem 2) and "P" (Ordem 1) give "P • Azul". A product with no links gives an empty
        /// string.
        /// </summary>
        public string ObterNome(int produtoId)
        {
            var produtosItemVariacoes = _produtoItemVariacoes.Where(piv => piv.ProdutoId == produtoId)
                .ToList();

            return string.Join(" • ", produtosItemVariacoes.Select(piv =>
                {
                    var itemVariacao = _itemVariacoes.First(iv => iv.ID == piv.ItemVariacaoId);
                    var variacao = _variacoes.First(v => v.ID == itemVariacao.VariacaoId);
                    return new
                    {
                        Nome = itemVariacao.Nome,
                        Ordem = variacao.Ordem
                    };
                })
                .OrderBy(x => x.Ordem)
                .Select(x => x.Nome)
            );
        }

        /// <summary>
        /// Returns the color of the first linked variation item in list order, or null when the
        /// product has no links.
        /// </summary>
        public string ObterCor(int produtoId)
        {
            var produtosItemVariacoes = _produtoItemVariacoes.Where(piv => piv.ProdutoId == produtoId)
                .ToList();

            return produtosItemVariacoes.Select(piv =>
                _itemVariacoes.First(iv => iv.ID == piv.ItemVariacaoId).Cor
            ).FirstOrDefault();
        }
    }
}
