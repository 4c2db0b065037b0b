/*
 * Company or account record stored in vendas_empresa and exchanged as JSON during sync, also
 * exposed as IConta. When a synced copy arrives, OnAntesSalvarItemQueVeioDaSincronizacao copies a
 * set of fields from the row already stored, so the incoming data doesn't overwrite them.
 * IsCliente, DataVencimento, DataTolerancia and IsIndustria have no setter and are worked out on
 * every read. IsCliente reads company information, the two dates come from the collaborator in
 * use, and IsIndustria is derived from the plan.
 */
using System;
using Core.Administrativo;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Empresas
{
	/// <summary>
	/// With OptIn, only members marked JsonProperty are serialized, so the computed IConta
	/// properties and IsIndustria stay out of the JSON.
	/// </summary>
	[Table("vendas_empresa"), JsonObject(MemberSerialization.OptIn)]
	public class Empresa : ModelBase, IConta
	{
		private string _slug;

		#region Constructors

		/// <summary>
		/// Strings start empty rather than null, PrimeiraSincronizacao starts true and
		/// TipoVisualizacaoCatalogo starts at 1. RodapePedido and LogomarcaBase64 are left null.
		/// </summary>
		public Empresa()
		{
			NomeEmpresa = string.Empty;
			Telefone = string.Empty;
			Email = string.Empty;
			Slug = string.Empty;
			Plano = string.Empty;
			GuidMobile = string.Empty;
			EmailSenhaCodificado = string.Empty;
			PrimeiraSincronizacao = true;
			DataUltimaSincronizacao = new DateTime();
			CasasDecimaisQuantidade = 0;
			TipoVisualizacaoCatalogo = 1;
			CachePedidoCatalogo = 0;
			CacheItensCatalogo = string.Empty;
		}

		#endregion

		#region PublicMethods

		public override string ToString()
		{
			return NomeEmpresa;
		}

		#endregion

		#region PublicProperties

		/// <summary>
		/// NOCASE makes SQL comparisons on the company name ignore ASCII case.
		/// </summary>
		[Column("empresa"), Collation("NOCASE"), JsonProperty("empresa")]
		public string NomeEmpresa { get; set; }

		[Column("telefone"), JsonProperty("telefone")]
		public string Telefone { get; set; }

		[Column("email"), JsonProperty("email")]
		public string Email { get; set; }

		[Column("data_cadastro"), JsonProperty("data_cadastro")]
		public DateTime DataCadastro { get; set; }

		[Column("slug"), JsonProperty("slug")]
		public string Slug
		{
			// Falls back to the ID text when no slug is stored: ID 42 with a null or empty slug
			// reads as "42". Saving and serializing go through this getter, so that fallback is
			// what gets written.
			get
			{
				if (string.IsNullOrEmpty(_slug))
				{
					return ID.ToString();
				}

				return _slug;
			}
			set
			{
				_slug = value;
			}
		}

		[Column("plano"), JsonProperty("plano")]
		public string Plano { get; set; }

		[Column("rodape_pedido"), JsonProperty("rodape_pedido")]
		public string RodapePedido { get; set; }

		[Column("guid_mobile"), JsonProperty("guid_mobile")]
		public string GuidMobile { get; set; }

		[Column("email_senha_codificado"), JsonProperty("email_senha_codificado")]
		public string EmailSenhaCodificado { get; set; }

		[Column("colaborador_logado_id"), JsonProperty("colaborador_logado_id"), ReferenciaModel(typeof(Colaborador))]
		public int ColaboradorLogadoID { get; set; }

		[Column("primeira_sincronizacao"), JsonProperty("primeira_sincronizacao")]
		public bool PrimeiraSincronizacao { get; set; }

		[Column("data_ultima_sincronizacao"), JsonProperty("data_ultima_sincronizacao")]
		public DateTime DataUltimaSincronizacao { get; set; }

		[Column("casas_decimais_quantidade"), JsonProperty("casas_decimais_quantidade")]
		public int CasasDecimaisQuantidade { get; set; }

		[Column("tipo_visualizacao_catalogo"), JsonProperty("tipo_visualizacao_catalogo")]
		public int TipoVisualizacaoCatalogo { get; set; }

		[Column("cache_pedido_catalogo"), JsonProperty("cache_pedido_catalogo")]
		public int CachePedidoCatalogo { get; set; }

		[Column("cache_itens_catalogo"), JsonProperty("cache_itens_catalogo")]
		public string CacheItensCatalogo { get; set; }

		[Column("logomarca_base64"), JsonProperty("logomarca_base64")]
		public string LogomarcaBase64 { get; set; }

		#endregion

		/// <summary>
		/// If the company already exists locally, the listed fields are taken from the stored row,
		/// so a sync payload cannot reset them. For example, PrimeiraSincronizacao stays false once
		/// it is stored as false. With no stored row, the incoming values are kept.
		/// </summary>
		public override void OnAntesSalvarItemQueVeioDaSincronizacao()
		{
			var empresaSalva = MobileBD.bd.GetItem<Empresa>(ID);

			if (empresaSalva != null)
			{
				GuidMobile = empresaSalva.GuidMobile;
				EmailSenhaCodificado = empresaSalva.EmailSenhaCodificado;
				PrimeiraSincronizacao = empresaSalva.PrimeiraSincronizacao;
				DataUltimaSincronizacao = empresaSalva.DataUltimaSincronizacao;
				CasasDecimaisQuantidade = empresaSalva.CasasDecimaisQuantidade;
				TipoVisualizacaoCatalogo = empresaSalva.TipoVisualizacaoCatalogo;
				CachePedidoCatalogo = empresaSalva.CachePedidoCatalogo;
				CacheItensCatalogo = empresaSalva.CacheItensCatalogo;
			}
		}

		#region IConta
		public bool IsCliente
		{
			get
			{
				// Any NullReferenceException raised while reading the company information makes
				// the result false.
				try
				{
					return InformacoesEmpresa.ObterInformacoesEmpresa().EhCliente;
				}
				catch(NullReferenceException)
				{
					return false;
				}
			}
		}

		public DateTime DataVencimento
		{
			get
			{
				// With no collaborator in use, the result is default(DateTime). DataTolerancia
				// below follows the same rule.
				var colab = ColaboradorMulticonta.BuscarColaboradorEmUso();

				return colab == null ? new DateTime() : colab.DataVencimento;
			}
		}

		public DateTime DataTolerancia
		{
			get
			{
				var colab = ColaboradorMulticonta.BuscarColaboradorEmUso();

				return colab == null ? new DateTime() : colab.DataTolerancia;
			}
		}

		#endregion

		/// <summary>
		/// True when Plano appears in the list from Industria.ObterPlanos, and it is checked again
		/// on every access.
		/// </summary>
		public bool IsIndustria => Industria.ObterPlanos().Contains(Plano);

		/// <summary>
		/// Clears both catalog cache fields and saves right away, so the cleared state is
		/// persisted.
		/// </summary>
		public void LimparCacheDoCatalogo()
		{
			CachePedidoCatalogo = 0;
			CacheItensCatalogo = string.Empty;

			Salvar();
		}
	}
}
