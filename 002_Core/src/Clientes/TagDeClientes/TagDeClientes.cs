/*
 * Maps a client tag record to the local SQLite table and to its JSON sync fields, with company
 * ownership and a soft-delete flag.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.TagDeClientes
{
	[Table("tag_de_clientes")]
	[JsonObject(MemberSerialization.OptIn)]
	public class TagDeClientes : ModelBase
	{
		/// <summary>
		/// Starts the name as empty, so ToString returns "" rather than null for a new tag.
		/// </summary>
		public TagDeClientes()
		{
			Nome = string.Empty;
		}

		[Column("nome"), Collation("NOCASE")]
		[JsonProperty("nome")]
		public string Nome { get; set; }

		[Column("empresa_id")]
		[JsonProperty("empresa_id")]
		[ReferenciaModel(typeof(Empresa))]
		public int EmpresaId { get; set; }

		[Column("excluido")]
		[JsonProperty("excluido")]
		public bool Excluido { get; set; }

		public override string ToString()
		{
			return Nome;
		}
	}
}
