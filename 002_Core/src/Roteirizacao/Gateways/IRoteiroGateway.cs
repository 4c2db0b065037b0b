/*
 * Contract loading routes by id or by recurrence id, or the active ones for collaborators within
 * one company.
 */
using System.Collections.Generic;

namespace Core.Roteirizacao.Gateways
{
    public interface IRoteiroGateway
    {
        Roteiro ObterPorId(int roteiroId);

        Roteiro ObterPorIdDaRecorrencia(int recorrenciaId);

        List<Roteiro> ObterAtivosPorColaboradores(List<int> colaboradoresIds, int empresaId);
    }
}
