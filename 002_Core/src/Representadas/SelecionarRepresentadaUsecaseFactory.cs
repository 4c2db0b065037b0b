/*
 * Wires the representada selection use case to a SQLite client-representada gateway built with the
 * given account ID.
 */
using Core.Clientes;

namespace Core.Representadas
{
	public static class SelecionarRepresentadaUsecaseFactory
	{
		public static SelecionarRepresentadaUsecase Make(int contaID, ISelecionarRepresentadaPresenter presenter)
		{
			return new SelecionarRepresentadaUsecase(new RepresentadaClienteGatewaySQLite(contaID), presenter);
		}
	}
}
