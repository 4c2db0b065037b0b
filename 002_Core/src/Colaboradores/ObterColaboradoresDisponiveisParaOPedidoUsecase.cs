/*
 * Decides which collaborators may be assigned to an order for a client. A user who is not
 * responsible for any team gets a list with only themselves. Otherwise the client's available ids
 * are loaded as collaborators, the user is added if missing, and the list is sorted by ID. The
 * user here is loaded by the id passed in, apart from the team gateway's own collaborator.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores.Equipes;
using Core.Infraestrutura.Utils;

namespace Core.Colaboradores
{
    public class ObterColaboradoresDisponiveisParaOPedidoUsecase
    {
        private readonly IEquipeGateway _equipeGateway;
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly ObterColaboradoresIdsDisponiveisParaOClienteUsecase _colaboradoresIdsDisponiveisParaOClienteUsecase;
        private readonly IColaborador _colaborador;
        
        public ObterColaboradoresDisponiveisParaOPedidoUsecase(
            IEquipeGateway equipeGateway,
            IColaboradorGateway colaboradorGateway,
            ObterColaboradoresIdsDisponiveisParaOClienteUsecase colaboradoresIdsDisponiveisParaOClienteUsecase,
            int colaboradorId

        )
        {
            _equipeGateway = equipeGateway;
            _colaboradorGateway = colaboradorGateway;
            _colaboradoresIdsDisponiveisParaOClienteUsecase = colaboradoresIdsDisponiveisParaOClienteUsecase;    
            // Loaded once. This collaborator is the single result in the early return and is added
            // to the full list when missing.
            _colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(colaboradorId);
        }
        
        public List<IColaborador> Executar(int clienteID)
        {
            // This check is also false when the team gateway could not load its own collaborator,
            // which leads to the single-item result.
            if (!_equipeGateway.VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe())
            {
                return new List<IColaborador> { _colaborador };
            }
            
            var colaboradores = new List<IColaborador>();
            var idsDosColaboradoresComAcessoAoCliente = _colaboradoresIdsDisponiveisParaOClienteUsecase.Executar(clienteID);
            var colaboradoresQueAcessamOCliente =
                _colaboradorGateway.FiltrarPorIds(idsDosColaboradoresComAcessoAoCliente).ToList();
            
            colaboradores.AddRange(colaboradoresQueAcessamOCliente);

            // Ensures the user appears exactly once, even when the client's id set does not
            // include them.
            if (!colaboradores.Any(colab => colab.ID.Equals(_colaborador.ID)))
            {
                colaboradores.Add(_colaborador);
            }

            // Example: ids {8, 2} plus the user with ID 5 give the order 2, 5, 8.
            colaboradores = colaboradores.OrderBy(s=>s.ID).ToList();
            
            return colaboradores;
        }
    }
}
