/*
 * Reads client tags that are not flagged as deleted from local SQLite. Both methods materialise a
 * list before returning it.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Clientes.TagDeClientes
{
	public class TagDeClientesGatewaySQLite : ITagDeClientesGateway
	{
		public IEnumerable<TagDeClientes> ObterTagDeClientes()
		{
			return MobileBD.bd.database
					.Table<TagDeClientes>()
					.Where(tag => tag.Excluido == false)
					.ToList();
		}

		/// <summary>
		/// Only tags whose id is in the given set are kept. The set is read when the query runs
		/// inside this call.
		/// </summary>
		public IEnumerable<TagDeClientes> BuscarTagsDeClientesPorListaDeIds(HashSet<int> ids)
		{
			return MobileBD.bd.database.Table<TagDeClientes>()
				.Where(tag => tag.Excluido == false)
				.Where(tag => ids.Contains(tag.ID))
				.ToList();
		}
	}
}
