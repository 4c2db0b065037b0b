/*
 * Team queries for the current user, since no method takes a user ID: whether they are responsible
 * for any team, those teams' IDs, and their members as objects or IDs.
 * ObterIdsDosColaboradoresDasEquipes takes team IDs, so it can be fed the result of
 * ObterIdsDasEquipesOndeColaboradorEhResponsavel.
 */
using System.Collections.Generic;

namespace Core.Colaboradores.Equipes
{
    public interface IEquipeGateway
    {
        bool VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe();
        IEnumerable<int> ObterIdsDasEquipesOndeColaboradorEhResponsavel();
        IEnumerable<int> ObterIdsDosColaboradoresDasEquipes(IEnumerable<int> equipes);
        IEnumerable<IColaborador> ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel();
        IEnumerable<int> ObterIdsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel();
    }
}
