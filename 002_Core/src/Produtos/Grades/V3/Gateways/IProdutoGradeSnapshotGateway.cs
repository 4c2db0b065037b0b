/*
 * Contract for reading product grade snapshots by a nullable snapshot id or by one or many product
 * ids, or for resolving only a product's snapshot id.
 */
using System.Collections.Generic;

namespace Core.Produtos.Grades.V3.Gateways
{
    public interface IProdutoGradeSnapshotGateway
    {
        ProdutoGradeSnapshot ObterPorSnapshotId(int? produtoGradeSnapshotId);

        List<ProdutoGradeSnapshot> ObterPorProdutosIds(List<int> produtoGradeSnapshotIds);

        ProdutoGradeSnapshot ObterPorProdutoId(int produtoId);

        int ObterIdPorProdutoId(int produtoId);
    }
}
