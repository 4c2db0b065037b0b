/*
 * Records the result of a client tag filter check. When shown, it looks up the tag IDs through the
 * gateway and exposes their names under the "nomes" key. It is never offered as a suggestion.
 */
using Core.Clientes.TagDeClientes;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class TagDeClientesAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<int> _ids;
        private readonly ITagDeClientesGateway _gateway;

        public TagDeClientesAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids, ITagDeClientesGateway tagDeClientesGateway) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _gateway = tagDeClientesGateway;
            // Set after the base constructor runs, so whatever the base constructor sets for
            // Sugerivel, this result is never suggestible.
            Sugerivel = false;
        }

        public override IDictionary<string, object> Apresentar()
        {
            // The gateway is queried on every call, so the names reflect the stored tags at
            // display time.
            IEnumerable<Core.Clientes.TagDeClientes.TagDeClientes> tags = _gateway.BuscarTagsDeClientesPorListaDeIds(_ids);
            // Select is deferred, so the names are projected only when the caller enumerates the
            // "nomes" value.
            return new Dictionary<string, object>
            {
                [Nomes] = tags.Select(tag => tag.Nome)
            };
        }
    }
}
