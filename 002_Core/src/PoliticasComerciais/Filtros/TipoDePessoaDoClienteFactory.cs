/*
 * Builds a person-type filter that holds the given type set as its configured types.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class TipoDePessoaDoClienteFactory
    {
        public static TipoDePessoaDoCliente Make(HashSet<string> tipos)
        {
            return new TipoDePessoaDoCliente(tipos);
        }
    }
}
