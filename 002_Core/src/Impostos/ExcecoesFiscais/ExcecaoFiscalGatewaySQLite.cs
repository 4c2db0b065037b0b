/*
 * Reads non-deleted fiscal exceptions from impostos_excecaofiscal in two shapes. The first is full
 * entities exposed as IExcecaoFiscal. The second is id and name pairs sorted by name for a
 * selector. Neither query filters by account.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Impostos.ExcecoesFiscais
{
	public class ExcecaoFiscalGatewaySQLite : IExcecaoFiscalGateway
	{
		#region PublicMethods

		public List<IExcecaoFiscal> ObterExcecoesFiscais()
		{
			// The single false value is bound to excluido = ?, so deleted rows are skipped.
			var parameters = new List<object>
			{
				false
			};

			return MobileBD.bd.database.Query<ExcecaoFiscal>
			(
				@"
                SELECT *
                FROM impostos_excecaofiscal
                WHERE excluido = ? ",
				parameters.ToArray()
			).Cast<IExcecaoFiscal>().ToList();
		}

		public List<ItemSeletorDTO> ObterExcecoesFiscaisParaSeletor()
		{
			// Only id and nome are selected, with ordering done in SQL.
			return MobileBD.bd.database.Query<ItemSeletorDTO>
			(
				@"SELECT id,
                                        nome
                                   FROM impostos_excecaofiscal
                                  WHERE excluido = ?
                               ORDER BY nome",
				false
			);
		}

		#endregion
	}
}
