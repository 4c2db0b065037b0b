/*
 * Contract that lists carriers or loads one by id.
 */
using System.Collections.Generic;

namespace Core.Transportadoras
{
    public interface ITransportadoraGateway
    {
        IEnumerable<Transportadora> Buscar();

        Transportadora ObterPorID(int transportadoraId);
    }
}
