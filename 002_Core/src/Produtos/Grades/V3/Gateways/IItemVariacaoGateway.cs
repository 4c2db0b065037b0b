/*
 * Contract that loads variation items in bulk from a list of ids.
 */
using System.Collections.Generic;

namespace Core.Produtos.Grades.V3.Gateways
{
    public interface IItemVariacaoGateway
    {
        IEnumerable<ItemVariacao> Obter(List<int> itemVariacaoIds);
    }
}
