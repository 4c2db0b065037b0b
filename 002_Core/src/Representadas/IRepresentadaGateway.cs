/*
 * Contract for representada lookups by id, for the default representada, and for text search
 * returning concrete types.
 */
using System.Collections.Generic;

namespace Core.Representadas
{
    public interface IRepresentadaGateway
    {
        IRepresentada ObterPorID(int representadaID);

        IRepresentada ObterRepresentadaPadrao();

        IEnumerable<Representada> Buscar(string pesquisa);
    }
}
