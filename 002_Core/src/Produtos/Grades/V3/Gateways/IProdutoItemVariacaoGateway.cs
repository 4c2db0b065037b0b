/*
 * Contract that fetches product and variation-item links in bulk, looked up by product ids or by
 * variation-item ids.
 */
using System.Collections.Generic;

namespace Core.Produtos.Grades.V3.Gateways
{
    public interface IProdutoItemVariacaoGateway
    {
        IEnumerable<ProdutoItemVariacao> ObterPorProdutoIds(List<int> produtoIds);

        IEnumerable<ProdutoItemVariacao> ObterPorItemVariacaoIds(List<int> itemVariacaoIds);
    }
}
