/*
 * Builds the stock movement gateway for the company logged into the current session.
 */
using Core.Infraestrutura.Utils;

namespace Core.Estoque
{
	public static class MovimentacaoEstoqueGatewaySQLiteFactory
	{
		public static MovimentacaoEstoqueGatewaySQLite Make()
		{
			return new MovimentacaoEstoqueGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
		}
	}
}
