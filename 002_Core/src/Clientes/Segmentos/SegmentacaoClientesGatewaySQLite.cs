/*
 * Reads client segments from the local SQLite table. It filters only on the soft-delete flag and
 * applies no company condition. Results come back as interface lists, as selector items, or as a
 * lookup by a set of ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Clientes.TagDeClientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;

namespace Core.Clientes.Segmentos
{
	public class SegmentacaoClientesGatewaySQLite : ISegmentoClienteGateway
	{
        /// <summary>
        /// Sorted by name in SQL. ToList runs the query right away and exposes each row as
        /// ISegmentoClientes.
        /// </summary>
        public List<ISegmentoClientes> ObterSegmentacaoClientes()
        {
            return MobileBD.bd.database
                    .Table<SegmentacaoClientes>()
                    .Where(segmento => !segmento.Excluido)
                    .OrderBy(segmento => segmento.NomeSegmentacao)
                    .ToList<ISegmentoClientes>();
        }

		/// <summary>
		/// The false argument binds the excluido placeholder. The id and nome columns fill
		/// ItemSeletorDTO by name.
		/// </summary>
		public List<ItemSeletorDTO> ObterSegmentosParaSeletor()
		{
			return MobileBD.bd.database.Query<ItemSeletorDTO>(@"SELECT id,
                                        nome
                                   FROM segmento
                                  WHERE excluido = ?
                               ORDER BY nome", false);
		}

		/// <summary>
		/// Returns the deferred sqlite-net query, so it runs again each time it is enumerated and
		/// reads the id set at that moment.
		/// </summary>
		public IEnumerable<ISegmentoClientes> BuscarSegmentosDeClientePorListaDeIds(HashSet<int> ids)
		{
			return MobileBD.bd.database.Table<SegmentacaoClientes>()
				.Where(segmento => ids.Contains(segmento.ID))
				.Where(segmento => !segmento.Excluido);
		}
	}
}
