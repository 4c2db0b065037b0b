/*
 * Use case that returns a route's client entries by forwarding to the route-client gateway. The
 * factory wires it to the SQLite gateway.
 */
using System.Collections.Generic;
using Core.Infraestrutura;
using Core.Roteirizacao.Gateways;

namespace Core.Roteirizacao.UseCases
{
	public class ObterRoteiroClienteUseCase
	{
		private readonly IRoteiroClienteGateway _roteiroClienteGateway;
		
		public ObterRoteiroClienteUseCase(IRoteiroClienteGateway roteiroClienteGateway)
		{
			_roteiroClienteGateway = roteiroClienteGateway;
		}
		
		/// <summary>
		/// An empty or null clienteIds list returns every client of the route, because the gateway
		/// applies no client filter in that case.
		/// </summary>
		public List<RoteiroCliente> Executar(int roteiroId, List<int> clienteIds)
		{
			return _roteiroClienteGateway.ObterClientesDoRoteiro(roteiroId, clienteIds);
		}
	}

	public static class ObterRoteiroClienteUseCaseFactory
	{
		public static ObterRoteiroClienteUseCase Make()
		{
			return new ObterRoteiroClienteUseCase(RoteiroClienteGatewayFactory.Make());
		}
	}
}
