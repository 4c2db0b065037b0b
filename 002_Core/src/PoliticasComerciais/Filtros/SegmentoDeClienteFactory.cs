/*
 * Creates a SegmentoDeCliente filter backed by a new SQLite segment gateway, which the filter
 * queries in its constructor.
 */
using Core.Clientes.Segmentos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class SegmentoDeClienteFactory
    {
        static public SegmentoDeCliente Make(HashSet<int> ids)
        {
            var gateway = new SegmentacaoClientesGatewaySQLite();
            return new SegmentoDeCliente(ids, gateway);
        }
    }
}
