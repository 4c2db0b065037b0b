/*
 * Reads client tags, all of them or by a set of IDs; the HashSet keeps each ID unique.
 */
using System.Collections.Generic;

namespace Core.Clientes.TagDeClientes
{
    public interface ITagDeClientesGateway
    {
        IEnumerable<TagDeClientes> ObterTagDeClientes();
        IEnumerable<TagDeClientes> BuscarTagsDeClientesPorListaDeIds(HashSet<int> ids);
    }
}
