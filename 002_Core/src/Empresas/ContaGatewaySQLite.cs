/*
 * Reads account data from the local SQLite database for one account ID fixed at construction.
 * ObterConta loads the Empresa row. When that row is missing it logs a ContaInexistenteException
 * and returns a blank Empresa instead of null, so callers never receive null. The two scalar
 * queries filter on the same ID.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;

namespace Core.Empresas
{
	public class ContaGatewaySQLite : IContaGateway
	{
		#region Vars

		private readonly int contaID;

		#endregion

		#region Constructors

		public ContaGatewaySQLite(int contaID)
		{
			this.contaID = contaID;
		}

		#endregion

		#region PublicMethods

		public IConta ObterConta()
		{
			// The account is looked up as an Empresa row keyed by the account ID.
			var conta = MobileBD.bd.GetItem<Empresa>(contaID);

			if (conta == null)
			{
				DevLogGateway.LogarErro(new ContaInexistenteException(contaID));

				return new Empresa();
			}

			return conta;
		}

		public string ObterCampoPlano()
		{
			var sql = @"SELECT plano
                                   FROM vendas_empresa
                                  WHERE id = ?";

			return MobileBD.bd.database.ExecuteScalar<string>(sql, contaID);
		}

		public int ObterRepresentadaPadraoID()
		{
			// Picks the non-deleted representada with the lowest ID for this account.
			var sql = @"SELECT id
                                   FROM representadas_representada
                                  WHERE empresa_id = ?
                                    AND excluido = 0
                               ORDER BY id ASC
                                  LIMIT 1";

			return MobileBD.bd.database.ExecuteScalar<int>(sql, contaID);
		}

		#endregion
	}
}
