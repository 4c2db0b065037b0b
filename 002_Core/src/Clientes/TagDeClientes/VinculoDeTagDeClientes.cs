/*
 * Maps one tag-to-client link to the local SQLite table and JSON sync fields. Each row joins a
 * client, a tag and a company, and has its own soft-delete flag.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.TagDeClientes
{
	[Table("vinculo_tag_de_clientes")]
	[JsonObject(MemberSerialization.OptIn)]
	public class VinculoDeTagDeClientes : ModelBase
	{
		[Column("cliente_id")]
		[JsonProperty("cliente_id")]
		[ReferenciaModel(typeof(Cliente))]
		public int ClienteId { get; set; }

		[Column("empresa_id")]
		[JsonProperty("empresa_id")]
		[ReferenciaModel(typeof(Empresa))]
		public int EmpresaId { get; set; }

		/// <summary>
		/// Refers to a TagDeClientes row, whose deleted flag is separate from this link's flag.
		/// </summary>
		[Column("tag_id")]
		[JsonProperty("tag_id")]
		[ReferenciaModel(typeof(TagDeClientes))]
		public int TagId { get; set; }

		[Column("excluido")]
		[JsonProperty("excluido")]
		public bool Excluido { get; set; }
	}
}
