/*
 * Read-only queries over the payment methods of one account, whose ID is fixed at construction.
 * They run directly against the sqlite-net table, and every query filters on EmpresaID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using SQLite;

namespace Core.FormasDePagamento
{
	public class FormaDePagamentoGatewaySQLite
	{
		#region Vars

		private readonly int _contaID;

		#endregion

		#region Constructors

		public FormaDePagamentoGatewaySQLite(int contaID)
		{
			_contaID = contaID;
		}

		#endregion

		#region PublicMethods

		/// <summary>
		/// Returns null when the ID doesn't exist or belongs to another account; more than one
		/// match throws.
		/// </summary>
		public FormaPagamento ObterPorId(int id)
		{
			return
				(from c in MobileBD.bd.database.Table<FormaPagamento>()
				 where c.EmpresaID == _contaID
				 where c.ID == id
				 select c).SingleOrDefault();
		}

		/// <summary>
		/// Skips deleted entries. SQL orders by Nome, then the list is ordered again in memory by
		/// Formatacao.RemoverAcentos of the trimmed name. That second ordering is deferred and runs
		/// when the result is enumerated.
		/// </summary>
		public IEnumerable<FormaPagamento> Buscar()
		{
			return
				(from c in MobileBD.bd.database.Table<FormaPagamento>()
				 where c.EmpresaID == _contaID
				 where c.Excluido == false
				 orderby c.Nome
				 select c).ToList()
				 .OrderBy(f => Formatacao.RemoverAcentos(f.Nome.Trim()));
		}

		/// <summary>
		/// The non-deleted method with the lowest ID, or null when there is none.
		/// </summary>
		public FormaPagamento ObterAPrimeira()
		{
			return
				MobileBD.bd.database.Table<FormaPagamento>()
				.Where(x => x.EmpresaID == _contaID)
				.Where(x => x.Excluido == false)
				.OrderBy(x => x.ID)
				.FirstOrDefault();
		}

		public bool ExisteFormaDePagamento()
		{
			return
				MobileBD.bd.database.Table<FormaPagamento>()
				.Where(x => x.EmpresaID == _contaID)
				.Count(x => x.Excluido == false) > 0;
		}

		#endregion
	}
}
