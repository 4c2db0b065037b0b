/*
 * Contract returning pairs of a Variacao and its ItemVariacao list for a product, given an
 * optional grade snapshot id.
 */
using System.Collections.Generic;
using Core.Pedidos.Modelo;

namespace Core.Produtos.Grades.V3.UseCases
{
    public interface IObterItensDeGradeV3UseCase
    {
        List<(Variacao variacao, List<ItemVariacao> itensVariacao)> Executar(ModeloProduto produto, int? produtoGradeSnapshotID);
    }
}
