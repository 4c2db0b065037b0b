/*
 * Reads client segments: all at once, as picker items, or for a set of IDs, where the HashSet
 * keeps each ID unique.
 */
using System.Collections.Generic;
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Clientes.Segmentos
{
    public interface ISegmentoClienteGateway
    {
        List<ISegmentoClientes> ObterSegmentacaoClientes();
        List<ItemSeletorDTO> ObterSegmentosParaSeletor();
        IEnumerable<ISegmentoClientes> BuscarSegmentosDeClientePorListaDeIds(HashSet<int> ids);
    }

    /// <summary>
    /// Every member is getter-only, so callers cannot change a segment through this view.
    /// </summary>
    public interface ISegmentoClientes
    {
        int ID { get; }
        string NomeSegmentacao { get; }
        int EmpresaId { get; }
        bool Excluido { get; }
    }
}
