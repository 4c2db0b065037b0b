/*
 * Queries a client's bills from local SQLite and derives a status code for them. One method builds
 * a reusable SQL CASE fragment, and the status method wraps that fragment in a SELECT and binds
 * today's date to it. The fragment can also be embedded in larger queries that alias the client
 * table as c.
 */
using Core.Infraestrutura.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Clientes.Titulos
{
	public class TitulosGatewaySQLite : ITitulosGateway
	{
		/// <summary>
		/// Deferred query ordered by due date ascending, earliest first. It is evaluated on each
		/// enumeration.
		/// </summary>
		public IEnumerable<ITituloVencido> ObterTitulos(int clienteId)
		{
			return MobileBD.bd.database.Table<TituloVencido>()
				.Where(t => t.Excluido == false && t.ClienteID == clienteId)
				.OrderBy(t => t.DataVencimento);
		}

		/// <summary>
		/// Without an id, the fragment refers to c.id, so the surrounding query must expose the
		/// client table as c. The fragment carries two ? placeholders, overdue first and open
		/// second, and both expect the reference date.
		/// </summary>
		public static string ObterTrechoSqlComLogicaParaVerificacaoDeTitulosDoCliente(int? clienteId = null)
		{
			// A given id is written into the SQL text as a number, not bound as a parameter.
			var idDoClienteVasculhado = clienteId.HasValue ? clienteId.Value.ToString() : "c.id";

			var sqlTituloVencido = $@"SELECT 1 ExisteTituloVencido
                                          FROM vendas_titulovencido
                                         WHERE cliente_id = {idDoClienteVasculhado}
                                           AND data_vencimento < ?
                                           AND excluido = 0
                                         LIMIT 1";

			var sqlTituloAberto = $@"SELECT 1 ExisteTituloAberto
                                         FROM vendas_titulovencido
                                        WHERE cliente_id = {idDoClienteVasculhado}
                                          AND data_vencimento >= ?
                                          AND excluido = 0
                                        LIMIT 1";

			// Overdue wins over open. With today as the date, a bill due yesterday gives 2, one
			// due today gives 1, and no live bills give 0. These numbers are read back as enum
			// values, so they must match the enum's numeric values.
			var selectStatusDoCliente = $@"CASE WHEN EXISTS ({sqlTituloVencido}) THEN 2
                           WHEN EXISTS ({sqlTituloAberto}) THEN 1
                           ELSE 0
                           END AS StatusTitulosDoCliente";

			return selectStatusDoCliente;
		}

		public StatusTitulosAbertosDoCliente ConsultarStatusDosTitulosAbertosDoCliente(int clienteId)
		{
			var trechoSQL = ObterTrechoSqlComLogicaParaVerificacaoDeTitulosDoCliente(clienteId);
			var sql = $"SELECT {trechoSQL}";
			// The same date fills both placeholders. Using Today, at midnight, makes a bill due
			// today count as open rather than overdue.
			var hoje = DateTime.Today;
			return MobileBD.bd.database.ExecuteScalar<StatusTitulosAbertosDoCliente>(sql, hoje, hoje);
		}
	}
}
