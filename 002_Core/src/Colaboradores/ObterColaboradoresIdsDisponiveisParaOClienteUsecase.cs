/*
 * Works out the ids of the collaborators who may serve one client. The result is the union of two
 * sets: those linked to the client through the collaborator-client gateway, and those without
 * BloquearClientes among the team collaborators the user is responsible for. For an administrator,
 * the second set covers every collaborator the team gateway returns.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores.Equipes;
using Core.Pedidos;
using Sessao = Core.Infraestrutura.Utils.Sessao;

namespace Core.Colaboradores
{
    public class ObterColaboradoresIdsDisponiveisParaOClienteUsecase
    {
        private readonly IEquipeGateway _equipeGateway;
        private readonly IColaboradorClienteGateway _colaboradorClienteGateway;
        
        public ObterColaboradoresIdsDisponiveisParaOClienteUsecase(
            IEquipeGateway equipeGateway, 
            IColaboradorClienteGateway colaboradorClienteGateway)
        {
            _equipeGateway = equipeGateway;
            _colaboradorClienteGateway = colaboradorClienteGateway;
        }

        public HashSet<int> Executar(int clienteID)
        {
            IEnumerable<int> idsDosColaboradoresComAcessoAoCliente = ObterIdsDosColaboradoresComAcessoAoCliente(clienteID);
            IEnumerable<int> idsDosColaboradoresComAcessoATodosOsClientes = ObterIdsDosColaboradoresComAcessoATodosOsClientes();
           
            // The HashSet removes duplicates. Example: linked {2, 5} and unrestricted {5, 8} give
            // {2, 5, 8}.
            return new HashSet<int>(
                idsDosColaboradoresComAcessoAoCliente.Concat(idsDosColaboradoresComAcessoATodosOsClientes)
            );
                
        }
        
        private IEnumerable<int> ObterIdsDosColaboradoresComAcessoAoCliente(int clienteID)
        {
            return _colaboradorClienteGateway
                .ObterIdsDosColaboradoresComAcessoAoCliente(clienteID);
        }
        
        private IEnumerable<int> ObterIdsDosColaboradoresComAcessoATodosOsClientes()
        {
            // Only collaborators with BloquearClientes false count here. Blocked ones are included
            // only through an explicit client link.
            return _equipeGateway
                .ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel()
                .Where(colaborador => !colaborador.BloquearClientes)
                .Select(colaborador => colaborador.ID);
        }
    }
}
