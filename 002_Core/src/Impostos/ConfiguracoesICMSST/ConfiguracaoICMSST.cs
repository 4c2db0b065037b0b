using Core.Empresas;
using Core.Impostos.ExcecoesFiscais;
using Core.Impostos.NCMs;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Impostos.ConfiguracoesICMSST
{
	/// <summary>
	/// ICMS ST configuration row. Each row belongs to a company and representada, and is keyed for
	/// lookup by NCM, destination state and optional fiscal exception. It carries the ST type, the
	/// nullable MVA, PMC, destination and credit ICMS values, the base reduction and the price
	/// taken into the calculation. Only members marked JsonProperty are serialized. The gateway's
	/// criteria lookup matches NCM, state, exception, company and Excluido exactly.
	/// </summary>
	[Table("impostos_configuracaoicmsst"), JsonObject(MemberSerialization.OptIn)]
	public class ConfiguracaoICMSST : ModelBase, IConfiguracaoICMSST
	{
		#region Constructors

		public ConfiguracaoICMSST()
		{
			EstadoDestino = string.Empty;
			TipoST = string.Empty;
		}

		#endregion

		#region PublicProperties

		/// <summary>
		/// Indexed; the criteria lookup filters on this column.
		/// </summary>
		[Column("ncm_id"), JsonProperty("ncm_id"), ReferenciaModel(typeof(NCM)), Indexed]
		public int NCMID { get; set; }

		[Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
		public int EmpresaID { get; set; }

		[Column("representada_id"), JsonProperty("representada_id"), ReferenciaModel(typeof(Representada))]
		public int RepresentadaID { get; set; }

		/// <summary>
		/// Nullable: a row may be tied to no fiscal exception.
		/// </summary>
		[Column("excecao_fiscal_id"), JsonProperty("excecao_fiscal_id"), ReferenciaModel(typeof(ExcecaoFiscal)), Indexed]
		public int? ExcecaoFiscalID { get; set; }

		/// <summary>
		/// NOCASE makes the destination state compare without regard to ASCII case, so "sp" matches
		/// "SP".
		/// </summary>
		[Column("estado_destino"), Collation("NOCASE"), JsonProperty("estado_destino"), Indexed]
		public string EstadoDestino { get; set; }

		[Column("tipo_st"), Collation("NOCASE"), JsonProperty("tipo_st")]
		public string TipoST { get; set; }

		[Column("valor_mva"), JsonProperty("valor_mva")]
		public decimal? ValorMVA { get; set; }

		[Column("valor_pmc"), JsonProperty("valor_pmc")]
		public decimal? ValorPMC { get; set; }

		[Column("icms_destino"), JsonProperty("icms_destino")]
		public decimal? ICMSDestino { get; set; }

		[Column("icms_credito"), JsonProperty("icms_credito")]
		public decimal? ICMSCredito { get; set; }

		/// <summary>
		/// Soft-delete flag, honored by the criteria lookup but not by the lookup by ID.
		/// </summary>
		[Column("excluido"), JsonProperty("excluido")]
		public bool Excluido { get; set; }

		/// <summary>
		/// Unlike EstadoDestino and TipoST, the constructor doesn't initialize this, so it stays
		/// null until set.
		/// </summary>
		[Column("preco_considerado_no_calculo"), JsonProperty("preco_considerado_no_calculo")]
		public string PrecoConsideradoNoCalculo { get; set; }

		[Column("reducao_de_base"), JsonProperty("reducao_de_base")]
		public decimal? ReducaoDeBase { get; set; }

		#endregion
	}
}
