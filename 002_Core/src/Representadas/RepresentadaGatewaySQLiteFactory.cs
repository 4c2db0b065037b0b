/*
 * Builds the representada gateway and uses the representada-collaborator gateway's PodeAcessar as
 * its access check.
 */
using Core.Colaboradores;

namespace Core.Representadas
{
	public static class RepresentadaGatewaySQLiteFactory
	{
		public static IRepresentadaGateway Make()
		{
			return new RepresentadaGatewaySQLite(RepresentadaColaboradorGatewaySQLiteFactory.Make().PodeAcessar);
		}
	}
}
