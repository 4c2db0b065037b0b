/*
 * Builds the payment method gateway for the company logged into the current session.
 */
using Core.Infraestrutura.Utils;

namespace Core.FormasDePagamento
{
	public static class FormaDePagamentoGatewaySQLiteFactory
	{
		public static FormaDePagamentoGatewaySQLite Make()
		{
			return new FormaDePagamentoGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
		}
	}
}
