/*
 * Lists the collaborators the logged user may choose, sorted by name with accents removed. When a
 * client id is given, the list is narrowed to those who may serve that client. Each data source is
 * a delegate, so callers can pass any method or lambda; Make wires in the SQLite gateways.
 * Administrators start from all active collaborators, and everyone else from the collaborators of
 * the teams they are responsible for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores.Equipes;
using Core.Infraestrutura.Utils;
using static Core.Colaboradores.Equipes.EquipeGatewaySQLiteFactory;

namespace Core.Colaboradores
{
    public class ObterColaboradoresDisponiveis
    {
        public delegate List<Colaborador> ObterColaboradoresAtivosDelegate();
        public delegate IEnumerable<Colaborador> ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavelDelegate();
        public delegate IEnumerable<int> ObterIdsDosColaboradoresComAcessoAoClienteDelegate(int clienteID);
        
        private readonly ObterColaboradoresAtivosDelegate _obterColaboradoresAtivos;
        private readonly ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavelDelegate _obterColaboradoresDasEquipesOndeOUsuarioEhResponsavel;
        private readonly ObterIdsDosColaboradoresComAcessoAoClienteDelegate _obterIdsDosColaboradoresComAcessoAoCliente;
        
        public ObterColaboradoresDisponiveis(
            ObterColaboradoresAtivosDelegate obterColaboradoresAtivos, 
            ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavelDelegate obterColaboradoresDasEquipesOndeOUsuarioEhResponsavel,
            ObterIdsDosColaboradoresComAcessoAoClienteDelegate obterIdsDosColaboradoresComAcessoAoCliente)
        {
            _obterColaboradoresAtivos = obterColaboradoresAtivos;
            _obterColaboradoresDasEquipesOndeOUsuarioEhResponsavel = obterColaboradoresDasEquipesOndeOUsuarioEhResponsavel;
            _obterIdsDosColaboradoresComAcessoAoCliente = obterIdsDosColaboradoresComAcessoAoCliente;
        }
        
        /// <summary>
        /// The gateways are built at once. The team gateway therefore fixes the session's
        /// collaborator at this moment, not when Executar runs.
        /// </summary>
        public static ObterColaboradoresDisponiveis Make()
        {
            return new ObterColaboradoresDisponiveis(
                ColaboradorGatewaySQLiteFactory.Make().ObterColaboradoresAtivos,
                EquipeGatewaySQLiteFactory.Make().ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel,
                ColaboradorClienteGatewaySQLiteFactory.Make().ObterIdsDosColaboradoresComAcessoAoCliente
            );
        }
        
        /// <summary>
        /// A clienteId that is null or 0 skips the client filter. Example: with clienteId 12, the
        /// sorted list is then filtered by the access ids for client 12. The filter keeps the name
        /// order.
        /// </summary>
        public List<Colaborador> Executar(IColaborador colaboradorLogado, int? clienteId = 0)
        {
            var colaboradoresOrdenados = 
                ObterColaboradores(colaboradorLogado)
                    .OrderBy(OrdenarPorNome);
            
            return clienteId.GetValueOrDefault() == 0
                ? colaboradoresOrdenados
                    .ToList()
                : ObterColaboradoresComAcessoAoCliente(colaboradoresOrdenados, clienteId.Value)
                    .ToList();
        }

        private static string OrdenarPorNome(Colaborador colaborador)
        {
            // Null or blank names become an empty key and sort before any named collaborator.
            return !string.IsNullOrWhiteSpace(colaborador.Nome)
                ? Formatacao.RemoverAcentos(colaborador.Nome.Trim())
                : string.Empty;
        }
        
        private IEnumerable<Colaborador> ObterColaboradores(IColaborador colaboradorLogado)
        {
            // The administrator check uses the collaborator passed in. The team list comes from
            // whatever collaborator the team delegate's gateway was built for.
            return colaboradorLogado.Administrador
                ? _obterColaboradoresAtivos()
                : _obterColaboradoresDasEquipesOndeOUsuarioEhResponsavel().ToList();
        }
        
        private IEnumerable<Colaborador> ObterColaboradoresComAcessoAoCliente(IEnumerable<Colaborador> colaboradores, int clienteId)
        {
            // The access ids are fetched once per call and then checked for each collaborator.
            var idsDosColaboradoresComAcessoAoCliente = _obterIdsDosColaboradoresComAcessoAoCliente(clienteId);

            // Administrators and collaborators without BloquearClientes always pass. A blocked
            // collaborator passes only if listed: with ids {4}, blocked ID 4 stays and blocked ID
            // 5 is dropped.
            return colaboradores.Where(colaborador => 
                colaborador.Administrador || !colaborador.BloquearClientes || idsDosColaboradoresComAcessoAoCliente.Contains(colaborador.ID)
            );
        }
    }
}
