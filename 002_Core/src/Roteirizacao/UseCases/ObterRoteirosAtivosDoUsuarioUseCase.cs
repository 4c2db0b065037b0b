/*
 * Use case that returns a company's active routes for a list of collaborators by forwarding to the
 * route gateway, which the factory supplies as the SQLite implementation.
 */
using System.Collections.Generic;
using Core.Infraestrutura;
using Core.Roteirizacao.Gateways;

namespace Core.Roteirizacao.UseCases
{
	public class ObterRoteirosAtivosDoUsuarioUseCase
	{
		private readonly IRoteiroGateway _roteiroGateway;
		
		public ObterRoteirosAtivosDoUsuarioUseCase(IRoteiroGateway roteiroGateway)
		{
			_roteiroGateway = roteiroGateway;
		}
		
		public List<Roteiro> Executar(List<int> colaboradoresIds, int empresaID)
		{
			// Only active, non-deleted routes of empresaID come back, and filtering by
			// collaborator is left to the gateway.
			return _roteiroGateway.ObterAtivosPorColaboradores(colaboradoresIds, empresaID);
		}
	}

	public static class ObterRoteirosAtivosDoUsuarioUseCaseFactory
	{
		public static ObterRoteirosAtivosDoUsuarioUseCase Make()
		{
			return new ObterRoteirosAtivosDoUsuarioUseCase(RoteiroGatewayFactory.Make());
		}
	}
}
