/*
 * Reads the active tag links of a single client from local SQLite.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Clientes.TagDeClientes
{
	public class VinculoDeTagDeClientesGatewaySQLite : IVinculoDeTagDeClientesGateway
	{
		/// <summary>
		/// Returns link rows, not tags, so callers resolve the tags themselves by TagId.
		/// </summary>
		public List<VinculoDeTagDeClientes> ObterTagsDoCliente(int clienteID)
		{
			return MobileBD.bd.database
					.Table<VinculoDeTagDeClientes>()
					.Where(vinculo => vinculo.Excluido == false)
					.Where(vinculo => vinculo.ClienteId == clienteID)
					.ToList();
		}
	}
}
