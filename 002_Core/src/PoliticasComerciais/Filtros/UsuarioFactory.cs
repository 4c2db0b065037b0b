/*
 * Builds a creator filter, loading the collaborator whose ID is in the current session and passing
 * that record along with the given IDs.
 */
using Core.Colaboradores;
using System.Collections.Generic;
using Sessao = Core.Infraestrutura.Utils.Sessao;

namespace Core.PoliticasComerciais.Filtros
{
    public class UsuarioFactory
    {
        public static Usuario Make(HashSet<int> ids)
        {
            int contaCorrenteId = Sessao.sessao.ColaboradorId;

            var gateway = ColaboradorGatewaySQLiteFactory.Make();
            // This record becomes the filter's logged-in collaborator, which the result uses to
            // decide which name to show.
            Colaborador criador = gateway.BuscarPorId(contaCorrenteId);
            return new Usuario(ids, criador);
        }
    }
}
