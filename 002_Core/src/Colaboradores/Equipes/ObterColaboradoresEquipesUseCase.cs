/*
 * Collects the member ids of the teams the gateway's collaborator is responsible for, in two
 * gateway calls. Unlike ObterIdsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel, it does not
 * append the user's own id. For administrators it goes through the members of all teams that are
 * not deleted.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Colaboradores.Equipes
{
    public class ObterColaboradoresEquipesUseCase
    {
        private readonly IEquipeGateway _equipeGateway;

        public ObterColaboradoresEquipesUseCase(IEquipeGateway equipeGateway)
        {
            _equipeGateway = equipeGateway;
        }
        
        public List<int> Executar()
        {
            var idsDasEquipesOndeColaboradorEhResponsavel = _equipeGateway.ObterIdsDasEquipesOndeColaboradorEhResponsavel();
            
            return _equipeGateway
                .ObterIdsDosColaboradoresDasEquipes(idsDasEquipesOndeColaboradorEhResponsavel)
                .ToList();
        }
    }
}
