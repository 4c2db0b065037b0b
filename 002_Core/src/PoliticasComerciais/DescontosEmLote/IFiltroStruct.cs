/*
 * Filter of a rule, listing the product ids it covers.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IFiltroStruct
    {
        IList<int> Produtos { get; }
    }
}
