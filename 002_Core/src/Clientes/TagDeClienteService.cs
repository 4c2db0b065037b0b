/*
 * Reads a customer's tag links, turns them into a set of tag IDs and loads the matching tags
 * through two SQLite gateways. Its public methods catch every exception and map failure to a
 * fallback value instead of throwing. A customer with no links is turned into an exception
 * internally, so it gets the same fallback as a real error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.TagDeClientes;

namespace Core.Clientes
{
    public class TagDeClienteService
    {
        /// <summary>
        /// Both gateways are created by their factories when the service is constructed; each
        /// service instance gets its own pair.
        /// </summary>
        private readonly VinculoDeTagDeClientesGatewaySQLite _vinculoDeTagDeClientesGatewaySQLite = VinculoDeTagDeClientesGatewaySQLiteFactory.Make();
        private readonly TagDeClientesGatewaySQLite _tagDeClientesGatewaySQLite = TagDeClientesGatewaySQLiteFactory.Make();

        /// <summary>
        /// Returns an empty string when the customer has no tag links or anything in the chain
        /// throws.
        /// </summary>
        public string ObterTodasAsTagsDoClientePorExtenso(int clienteID)
        {
            try
            {                
                var tags = ObterTagsDoCliente(clienteID);                
                return ObterTagsPorExtenso(tags);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when there are no links or a gateway throws, so
        /// callers must null-check.
        /// </summary>
        public IEnumerable<TagDeClientes.TagDeClientes> ObterTagsDoCliente(int clienteID)
        {
            try
            {           
                var vinculoDeTags = ObterVinculosDeTagsDoCliente(clienteID);
                var ids = ObterIdsDasTags(vinculoDeTags);
                var tags = ObterTagsDoClientePorIds(ids);

                return tags;
            }
            catch
            {
                return null;
            }
        }

        public bool ClienteTemTagsConfigurada(int clienteID)
        {
            try
            {
                return ObterVinculosDeTagsDoCliente(clienteID).Any();
            }
            catch
            {
                return false;
            }
        }

        private List<VinculoDeTagDeClientes> ObterVinculosDeTagsDoCliente(int clienteID)
        {
            List < VinculoDeTagDeClientes > vinculoDeTags = _vinculoDeTagDeClientesGatewaySQLite
                .ObterTagsDoCliente(clienteID);


            // The bare exception only signals the no-links case and is caught by the public
            // methods above.
            if (NaoExisteVinculoDeTagsDoCliente(vinculoDeTags)) throw new Exception();
            return vinculoDeTags;
        }
        
        private bool NaoExisteVinculoDeTagsDoCliente(IReadOnlyCollection<VinculoDeTagDeClientes> vinculoDeTags)
        {
            return vinculoDeTags == null || !vinculoDeTags.Any();
        }
        
        /// <summary>
        /// The HashSet drops duplicate tag IDs before the lookup.
        /// </summary>
        private HashSet<int> ObterIdsDasTags(IEnumerable<VinculoDeTagDeClientes> vinculoDeTags)
        {
            return new HashSet<int>(vinculoDeTags.Select(vinculo => vinculo.TagId));
        }
        
        private IEnumerable<TagDeClientes.TagDeClientes> ObterTagsDoClientePorIds(HashSet<int> ids)
        {
            return _tagDeClientesGatewaySQLite.BuscarTagsDeClientesPorListaDeIds(ids);
        }

        private string ObterTagsPorExtenso(IEnumerable<TagDeClientes.TagDeClientes> tags)
        {
            // Each tag is rendered with its own ToString and separated by a comma and a space.
            return string.Join(", ", tags);
        }
    }
}
