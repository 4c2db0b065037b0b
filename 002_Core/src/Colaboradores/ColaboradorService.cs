/*
 * Static entry points that build a new session-bound ColaboradorGatewaySQLite on each call.
 * Missing or zero IDs come back as an empty Colaborador.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Utils;

namespace Core.Colaboradores
{
    public static class ColaboradorService
    {
        public static Colaborador ObterColaborador(int colaboradorId)
        {
            return ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(colaboradorId);
        }

        public static List<Colaborador> ObterColaboradoresDisponiveis(int? clienteId = null)
        {
            var colaboradorLogado = ObterColaborador(Sessao.sessao.ColaboradorId);
            // The namespace-qualified name is needed because, inside this method, the bare name
            // would resolve to the method itself.
            return Core.Colaboradores.ObterColaboradoresDisponiveis.Make().Executar(colaboradorLogado, clienteId);
        }
    }
}
