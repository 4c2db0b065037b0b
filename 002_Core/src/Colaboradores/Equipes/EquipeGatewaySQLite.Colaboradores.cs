using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Colaboradores.Equipes
{
    public partial class EquipeGatewaySQLite
    {
        /// <summary>
        /// Members of the given teams through a live membership row, leaders included; a staff
        /// member in several of the teams is listed once.
        /// </summary>
        public IEnumerable<int> ObterIdsDosColaboradoresDasEquipes(IEnumerable<int> equipes)
        {
            var idsDasEquipes = equipes.ToList();
            return MobileBD.bd.database.Table<EquipeColaborador>()
                .Where(colaboradorEquipe => idsDasEquipes.Contains(colaboradorEquipe.EquipeID))
                .Where(colaboradorEquipe => colaboradorEquipe.Excluido == false)
                .Select(colaboradorEquipe => colaboradorEquipe.ColaboradorID)
                .Distinct();
        }
    }
}
