/*
 * Reads a colaborador's limits at one representada. The tuple method returns the surcharge and
 * discount limits together, either of which may be null, and its Obsolete attribute names it as
 * the replacement for the single-value discount call.
 */
using System;

namespace Core.Colaboradores
{
    public interface IRepresentadaColaboradorGateway
    {
        [Obsolete("Usar ObterLimiteDeAcrescimoEDesconto")]
        decimal? ObterLimiteDeDesconto(int representadaID, int colaboradorID);

        (decimal? LimiteDeAcrescimo, decimal? LimiteDeDesconto) ObterLimiteDeAcrescimoEDesconto(int representadaID, int colaboradorID);
    }
}
