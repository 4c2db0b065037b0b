/*
 * Payment method row in pedidos_formapagamento, owned by a company through EmpresaID and
 * soft-deleted through Excluido. The gateway filters on both. Nome starts empty and is compared
 * case-insensitively in SQL through NOCASE.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.FormasDePagamento
{
	[Table("pedidos_formapagamento"), JsonObject(MemberSerialization.OptIn)]
	public class FormaPagamento : ModelBase
	{
		#region Constructors

		public FormaPagamento()
		{
			Nome = string.Empty;
		}

		#endregion

		#region PublicProperties

		[Column("nome"), Collation("NOCASE"), JsonProperty("nome")]
		public string Nome { get; set; }

		[Column("excluido"), JsonProperty("excluido")]
		public bool Excluido { get; set; }

		[Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
		public int EmpresaID { get; set; }

		#endregion
	}
}
