/*
 * Creates a Cliente filter from the given client ids.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class ClienteFactory
    {
        public static Cliente Make(HashSet<int> ids)
        {
            return new Cliente(ids);
        }
    }
}
