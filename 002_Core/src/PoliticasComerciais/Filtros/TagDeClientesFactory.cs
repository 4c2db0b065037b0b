/*
 * Builds a client tag filter from a set of tag IDs, giving it SQLite gateways for tags and for tag
 * links.
 */
using Core.Clientes.TagDeClientes;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class TagDeClientesFactory

    {
        public static TagDeClientes Make(HashSet<int> ids)
        {
            return new TagDeClientes(ids, TagDeClientesGatewaySQLiteFactory.Make(), VinculoDeTagDeClientesGatewaySQLiteFactory.Make());
        }
    }
}
