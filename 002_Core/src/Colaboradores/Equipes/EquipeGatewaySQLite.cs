/*
 * Answers team-responsibility questions for one collaborator, who is loaded by id when the gateway
 * is built. An administrator counts as responsible for everything: every team that is not deleted,
 * and every collaborator from the collaborator gateway. For everyone else the queries use
 * EquipeColaborador rows that have Responsavel set, match the collaborator's ID and are not
 * deleted. The team ids are then passed to ObterIdsDosColaboradoresDasEquipes to get member ids.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;

namespace Core.Colaboradores.Equipes
{
    public partial class EquipeGatewaySQLite : IEquipeGateway
    {
        private readonly IColaborador _colaborador;
        private readonly IColaboradorGateway _colaboradorGateway;
        /// <summary>
        /// Kept only so the error log can name the requested id when the lookup below returned no
        /// collaborator.
        /// </summary>
        private int _colaboradorIdTemp;

        public EquipeGatewaySQLite(
            IColaboradorGateway colaboradorGateway,
            int colaboradorId
        )
        {
            _colaboradorIdTemp = colaboradorId;
            _colaboradorGateway = colaboradorGateway;
            // Loaded once and used by every method. It is null when no collaborator has this id.
            // VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe handles that case by logging and
            // returning false.
            _colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(colaboradorId);
        }

        public IEnumerable<int> ObterIdsDasEquipesOndeColaboradorEhResponsavel()
        {
            return _colaborador.Administrador 
                ? ObterIdsDasEquipesNaoExcluidas() 
                : ObterIdsDasEquipesQueOUsuarioEhResponsavel();
        }
        
        private IEnumerable<int> ObterIdsDasEquipesNaoExcluidas()
        {
            // Distinct guards against duplicate ids in the result.
            return MobileBD.bd.database.Table<Equipe>()
                .Where(equipe => equipe.Excluido == false)
                .Select(equipe => equipe.ID)
                .Distinct();
        }
        
        private IEnumerable<int> ObterIdsDasEquipesQueOUsuarioEhResponsavel()
        {
            // A collaborator who is responsible in several rows for the same team yields that team
            // once, because of Distinct.
            return MobileBD.bd.database.Table<EquipeColaborador>()
                .Where(colaboradorEquipe => colaboradorEquipe.Responsavel)
                .Where(colaboradorEquipe => colaboradorEquipe.ColaboradorID == _colaborador.ID)
                .Where(colaboradorEquipe => colaboradorEquipe.Excluido == false)
                .Select(colab => colab.EquipeID)
                .Distinct();
        }
        
        public IEnumerable<Colaborador> ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel()
        {
            if (_colaborador.Administrador)
            {
                // Administrators get every collaborator the gateway returns. Cast throws
                // InvalidCastException for any item that is not a Colaborador.
                return _colaboradorGateway.Buscar().Cast<Colaborador>();
            }
            
            var idsDosColaboradoresDasEquipes = ObterIdsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel();
            // Unlike the administrator branch, this result is sorted by ID.
            return _colaboradorGateway.FiltrarPorIds(idsDosColaboradoresDasEquipes).ToList().Cast<Colaborador>().OrderBy(s=>s.ID);
        }
        
        /// <summary>
        /// Adds the logged collaborator at most once, and ignores a null list.
        /// </summary>
        private void AdicionaIdDoColaboradorLogado(List<int> idsColaboradores)
        {
            if (idsColaboradores == null)
                return;

            if (idsColaboradores.Contains(_colaborador.ID))
                return;

            idsColaboradores.Add(_colaborador.ID);
        }

        /// <summary>
        /// Example: a user with ID 9 who is responsible for team 3, whose members are 5 and 7, gets
        /// [5, 7, 9]. The user's own id is appended when missing. Administrators get all ids from
        /// Buscar, without that step.
        /// </summary>
        public IEnumerable<int> ObterIdsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel()
        {
            if (_colaborador.Administrador)
            {
                return _colaboradorGateway.Buscar().Select(c => c.ID);
            }

            var idsDasEquipesOndeColaboradorEhResponsavel = ObterIdsDasEquipesOndeColaboradorEhResponsavel();
            var idsDosColaboradoresDasEquipes = ObterIdsDosColaboradoresDasEquipes(idsDasEquipesOndeColaboradorEhResponsavel).ToList();
            
            AdicionaIdDoColaboradorLogado(idsDosColaboradoresDasEquipes);
            return idsDosColaboradoresDasEquipes;
        }

        /// <summary>
        /// Returns false when the collaborator could not be loaded, true for administrators, and
        /// otherwise whether at least one matching responsible row exists that is not deleted.
        /// </summary>
        public bool VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe()
        {
            if (_colaborador == null)
            {
                DevLogGateway.LogarErro(new System.Exception($"Colaborador nulo ao chamar método VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe de EquipeGatewaySQLite. Colaborador {_colaboradorIdTemp}"));
                return false;
            }
            
            if (_colaborador.Administrador)
            {
                return true;
            }

            return MobileBD.bd.database.Table<EquipeColaborador>()
                .Where(colab => colab.Responsavel)
                .Where(colab => colab.ColaboradorID == _colaborador.ID)
                .Where(colab => colab.Excluido == false)
                .Any();
        }
        
        IEnumerable<IColaborador> IEquipeGateway.ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel()
        {
            // IEnumerable<T> is covariant, so the Colaborador sequence is returned as
            // IEnumerable<IColaborador> without conversion.
            return ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel();
        }
    }
}
