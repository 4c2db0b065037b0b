/*
 * Reads client networks from the local SQLite database. A company id fixed at construction is
 * applied to every query, and rows flagged as deleted are always left out. Single lookups, ordered
 * lists and lightweight selector items are each produced by their own method. The factory takes
 * the company id from the logged-in session.
 */
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Core.Clientes.Redes
{
    /// <summary>
    /// Network queries are scoped to the company given at construction.
    /// </summary>
    public class RedeDeClientesGatewaySQLite : IRedeDeClientesGateway
    {
        /// <summary>
        /// Company id that all queries filter on; it cannot change after construction.
        /// </summary>
        private readonly int _empresaID;

        public RedeDeClientesGatewaySQLite(int empresaID)
        {
            _empresaID = empresaID;
        }

        /// <summary>
        /// Returns null when the id does not exist, is deleted, or belongs to another company.
        /// </summary>
        public RedeDeClientes ObterRedePorId(int redeID)
        {
            return MobileBD.bd.database.Table<RedeDeClientes>()
                .Where(rede => rede.ID.Equals(redeID))
                .Where(rede => rede.EmpresaId.Equals(_empresaID))
                .Where(rede => rede.Excluido == false)
                .FirstOrDefault();
        }

        /// <summary>
        /// The list is materialised immediately and sorted in SQL by the nome column.
        /// </summary>
        public List<RedeDeClientes> ObterRedes()
        {
            return MobileBD.bd.database.Table<RedeDeClientes>()
                .Where(rede => rede.EmpresaId.Equals(_empresaID))
                .Where(rede => rede.Excluido == false)
                .OrderBy(rede => rede.Nome)
                .ToList();
        }

		/// <summary>
		/// Like the other methods, this one filters by company; every live network of the company
		/// is returned.
		/// </summary>
		public List<ItemSeletorDTO> ObterRedesParaSeletor()
		{
			// The column name is read from the sqlite-net mapping, so the raw SQL follows the
			// Column attribute on EmpresaId instead of repeating it.
			var colunaEmpresa = MobileBD.bd.database.GetMapping(typeof(RedeDeClientes))
				.FindColumnWithPropertyName(nameof(RedeDeClientes.EmpresaId)).Name;
			// Both values are bound as parameters, in placeholder order: false for excluido, then
			// the company id. The id and nome result columns are matched to ItemSeletorDTO members
			// by name.
			return MobileBD.bd.database.Query<ItemSeletorDTO>($@"SELECT id,
                                        nome
                                   FROM rede_de_clientes
                                  WHERE excluido = ?
                                    AND {colunaEmpresa} = ?
                               ORDER BY nome", false, _empresaID);
		}
	}

    public static class RedeDeClientesGatewaySQLiteFactory
    {
        /// <summary>
        /// Builds a gateway scoped to the company of the current session, so a company must already
        /// be logged in.
        /// </summary>
        public static RedeDeClientesGatewaySQLite Make() =>
            new RedeDeClientesGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
    }
}
