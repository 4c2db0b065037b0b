/*
 * Contract returning every variation, or only those with the given ids.
 */
using System.Collections.Generic;

namespace Core.Produtos.Grades.V3.Gateways
{
    public interface IVariacaoGateway
    {
        IEnumerable<Variacao> Obter();

        IEnumerable<Variacao> Obter(List<int> variacaoIds);
    }
}
