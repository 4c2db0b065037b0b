/*
 * Maps a client segment record to the local SQLite "segmento" table and to its JSON sync fields,
 * with company ownership and a soft-delete flag.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.Segmentos
{
	[Table("segmento")]
	[JsonObject(MemberSerialization.OptIn)]
	public class SegmentacaoClientes : ModelBase, ISegmentoClientes
	{
		/// <summary>
		/// Starts the name as empty so that ToString on a new instance yields "" rather than null.
		/// </summary>
		public SegmentacaoClientes()
		{
			NomeSegmentacao = string.Empty;
		}

		[Column("nome"), Collation("NOCASE")]
		[JsonProperty("nome")]
		public string NomeSegmentacao { get; set; }

		[Column("empresa_id")]
		[JsonProperty("empresa_id")]
		[ReferenciaModel(typeof(Empresa))]
		public int EmpresaId { get; set; }

		[Column("excluido")]
		[JsonProperty("excluido")]
		public bool Excluido { get; set; }

		/// <summary>
		/// Returns the segment name, which is null only if null was assigned explicitly.
		/// </summary>
		public override string ToString()
		{
			return NomeSegmentacao;
		}
	}
}
