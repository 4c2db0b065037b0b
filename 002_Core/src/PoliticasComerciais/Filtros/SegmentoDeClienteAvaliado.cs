/*
 * Holds a customer-segment verdict that is never suggestible, and presents the names of the
 * segments loaded by the filter under the key "nomes".
 */
using System.Collections.Generic;
using System.Linq;
using static Core.PoliticasComerciais.Filtros.SegmentoDeClienteAvaliado;
using Core.Clientes.Segmentos;


namespace Core.PoliticasComerciais.Filtros
{
    public class SegmentoDeClienteAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";

        readonly HashSet<int> _ids;
        readonly IEnumerable<ISegmentoClientes> _segmentoClientes;

        public SegmentoDeClienteAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids,
                                IEnumerable<ISegmentoClientes> segmentoClientes) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _segmentoClientes = segmentoClientes;
            Sugerivel = false;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object>
            {
                { Nomes, _segmentoClientes.Select(segmento => segmento.NomeSegmentacao) }
            };
        }
    }
}
