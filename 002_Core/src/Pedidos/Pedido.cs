/*
 * Holds an order or quote in a local SQLite table and in JSON. It stores foreign keys next to a
 * copied snapshot of the client, the represented company, payment and delivery data. Items load
 * lazily into a cached list; the add, edit and delete methods change or clear that list, and
 * RecalcularCampos then refreshes Total and profitability from it before saving. Changing the
 * client or represented company, editing items and cancelling all run in database transactions and
 * end in Salvar, which also rewrites the policy JSON and stock movements. DuplicarPedido builds a
 * new quote from an existing order and re-checks every item against current tables, categories,
 * promotions and limits, while the static methods search and page orders across the offline and
 * online tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Administrativo.RecursosBeta;
using static Core.CasasDecimais.CamposDoProduto;
using Core.Categorias;
using Core.Clientes;
using Core.Clientes.TagDeClientes;
using Core.Colaboradores;
using Core.CondicoesDePagamento;
using Core.Contatos;
using Core.Empresas;
using Core.Estoque;
using Core.FormasDePagamento;
using Core.Impostos;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao.Pedido;
using Core.Pedidos.Calculos;
using Core.Pedidos.CamposCustom;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Entity;
using Core.PoliticasComerciais.Factories;
using Core.Produtos;
using Core.Produtos.Grades.V3.Gateways;
using Core.Representadas;
using Core.Sincronizacao;
using Core.TabelasDePreco;
using Core.Transportadoras;
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos
{
	/// <summary>
	/// Only members marked JsonProperty are serialized, because of OptIn. Members marked Ignore are
	/// not SQLite columns and exist only in memory.
	/// </summary>
	[Table("pedidos_pedido")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Pedido : ModelBase, IVisibilidadeRentabilidadePresenter, IPedido, IEdicaoPedidoPresenter
	{
		/// <summary>
		/// Text fields start as empty strings rather than null. The creation time comes from the
		/// local clock when the object is constructed.
		/// </summary>
		public Pedido()
		{
			this.DataDeCriacao = new DateTime?(DateTime.Now);
			this.Status = string.Empty;
			this.ClienteRazaoSocial = string.Empty;
			this.ClienteNomeFantasia = string.Empty;
			this.RepresentadaRazaoSocial = string.Empty;
			this.RepresentadaNomeFantasia = string.Empty;
			this.CondicaoPagamento = string.Empty;
			this.InformacoesAdicionais = string.Empty;
			// No items are cached yet, so the first read of Itens queries the database.
			this.LimparCacheDosItens();
		}

		[Column("numero")]
		[JsonProperty("numero")]
		public int Numero { get; set; }

		[Column("data_criacao")]
		[JsonProperty("data_criacao")]
		public DateTime? DataDeCriacao { get; set; }

		[Column("status")]
		[JsonProperty("status")]
		[Indexed]
		public string Status { get; set; }

		[Column("etapa")]
		[JsonProperty("etapa")]
		public int Etapa { get; set; }

		[Column("total")]
		[JsonProperty("total")]
		public decimal Total { get; set; }

		[Column("id_online")]
		[JsonProperty("id_online")]
		public int OnlineID { get; set; }

		[Column("pedido_origem_id")]
		[JsonProperty("pedido_origem_id")]
		public int? PedidoOrigemId { get; set; }

		/// <summary>
		/// True when OnlineID is positive, the same test as IsOnline. Zero or a negative value
		/// means there is no online ID.
		/// </summary>
		[Ignore]
		public bool EhPedidoOnline
		{
			get
			{
				return this.OnlineID > 0;
			}
		}

		[Column("numero_online")]
		[JsonProperty("numero_online")]
		public int OnlineNumero { get; set; }

		[Column("cliente_id")]
		[JsonProperty("cliente_id")]
		[ReferenciaModel(typeof(Cliente))]
		[Indexed]
		public int ClienteID { get; set; }

		/// <summary>
		/// Loads the client by ClienteID on first read and keeps it; DesnormalizarCliente also
		/// fills this cache. Changing ClienteID alone does not replace a cached client. A missing
		/// row leaves the cache null, so the lookup runs again on the next read.
		/// </summary>
		[Ignore]
		public ICliente Cliente
		{
			get
			{
				ICliente cliente = this._cliente;
				ICliente result;
				if ((result = cliente) == null)
				{
					result = (this._cliente = MobileBD.bd.GetItem<Cliente>(this.ClienteID));
				}
				return result;
			}
		}

		/// <summary>
		/// Not stored in the table. DesnormalizarCliente fills it from cliente.Tipo.
		/// </summary>
		[Ignore]
		public string ClienteTipoPessoa { get; set; }

		[Column("cliente_razao_social")]
		[JsonProperty("cliente_razao_social")]
		public string ClienteRazaoSocial { get; set; }

		[Column("cliente_nome_fantasia")]
		[JsonProperty("cliente_nome_fantasia")]
		public string ClienteNomeFantasia { get; set; }

		[Column("cliente_cnpj")]
		[JsonProperty("cliente_cnpj")]
		public string ClienteCNPJ { get; set; }

		[Column("cliente_inscricao_estadual")]
		[JsonProperty("cliente_inscricao_estadual")]
		public string ClienteInscricaoEstadual { get; set; }

		[Column("cliente_suframa")]
		[JsonProperty("cliente_suframa")]
		public string ClienteSuframa { get; set; }

		[Column("cliente_rua")]
		[JsonProperty("cliente_rua")]
		public string ClienteRua { get; set; }

		[Column("cliente_numero")]
		[JsonProperty("cliente_numero")]
		public string ClienteNumero { get; set; }

		[Column("cliente_complemento")]
		[JsonProperty("cliente_complemento")]
		public string ClienteComplemento { get; set; }

		[Column("cliente_cep")]
		[JsonProperty("cliente_cep")]
		public string ClienteCEP { get; set; }

		[Column("cliente_bairro")]
		[JsonProperty("cliente_bairro")]
		public string ClienteBairro { get; set; }

		[Column("cliente_cidade")]
		[JsonProperty("cliente_cidade")]
		public string ClienteCidade { get; set; }

		[Column("cliente_estado")]
		[JsonProperty("cliente_estado")]
		public string ClienteEstado { get; set; }

		/// <summary>
		/// Points at one of the client's additional addresses. The EnderecoEntrega text fields
		/// below hold a copy of that address.
		/// </summary>
		[Column("endereco_entrega_id")]
		[JsonProperty("endereco_entrega_id")]
		[ReferenciaModel(typeof(EnderecoAdicional))]
		public int? EnderecoEntregaId { get; set; }

		[Column("endereco_entrega_numero")]
		[JsonProperty("endereco_entrega_numero")]
		public string EnderecoEntregaNumero { get; set; }

		[Column("endereco_entrega_endereco")]
		[JsonProperty("endereco_entrega_endereco")]
		public string EnderecoEntregaEndereco { get; set; }

		[Column("endereco_entrega_complemento")]
		[JsonProperty("endereco_entrega_complemento")]
		public string EnderecoEntregaComplemento { get; set; }

		[Column("endereco_entrega_estado")]
		[JsonProperty("endereco_entrega_estado")]
		public string EnderecoEntregaEstado { get; set; }

		[Column("endereco_entrega_cep")]
		[JsonProperty("endereco_entrega_cep")]
		public string EnderecoEntregaCep { get; set; }

		[Column("endereco_entrega_cidade")]
		[JsonProperty("endereco_entrega_cidade")]
		public string EnderecoEntregaCidade { get; set; }

		[Column("endereco_entrega_bairro")]
		[JsonProperty("endereco_entrega_bairro")]
		public string EnderecoEntregaBairro { get; set; }

		[Column("configuracao_rentabilidade_id")]
		[JsonProperty("configuracao_rentabilidade_id")]
		[ReferenciaModel(typeof(ConfiguracaoRentabilidade))]
		public int? ConfiguracaoRentabilidadeID { get; set; }

		[Column("representada_id")]
		[JsonProperty("representada_id")]
		[ReferenciaModel(typeof(Representada))]
		[Indexed]
		public int RepresentadaID { get; set; }

		[Column("representada_razao_social")]
		[JsonProperty("representada_razao_social")]
		public string RepresentadaRazaoSocial { get; set; }

		[Column("representada_nome_fantasia")]
		[JsonProperty("representada_nome_fantasia")]
		public string RepresentadaNomeFantasia { get; set; }

		[Column("tipo_pedido_id")]
		[JsonProperty("tipo_pedido_id")]
		public int? TipoPedidoId { get; set; }

		[Column("condicao_pagamento")]
		[JsonProperty("condicao_pagamento")]
		public string CondicaoPagamento { get; set; }

		[Column("cond_pagamento_id")]
		[JsonProperty("cond_pagamento_id")]
		[ReferenciaModel(typeof(CondicaoPagamento))]
		public int CondicaoPagamentoID { get; set; }

		[Column("forma_pagamento_id")]
		[JsonProperty("forma_pagamento_id")]
		[ReferenciaModel(typeof(FormaPagamento))]
		public int FormaPagamentoID { get; set; }

		[Column("contato_id")]
		[JsonProperty("contato_id")]
		[ReferenciaModel(typeof(Contato))]
		public int ContatoID { get; set; }

		[Column("transportadora_id")]
		[JsonProperty("transportadora_id")]
		[ReferenciaModel(typeof(Transportadora))]
		public int TransportadoraID { get; set; }

		[Column("data_emissao")]
		[JsonProperty("data_emissao")]
		[Indexed]
		public DateTime DataEmissao { get; set; }

		[Column("informacoes_adicionais")]
		[JsonProperty("informacoes_adicionais")]
		public string InformacoesAdicionais { get; set; }

		[Ignore]
		public bool TemCriadorIdPreenchido
		{
			get
			{
				return this.CriadorID > 0;
			}
		}

		[Column("criador_id")]
		[JsonProperty("criador_id")]
		[ReferenciaModel(typeof(Colaborador))]
		public int CriadorID { get; set; }

		[Column("nota_fiscal")]
		[JsonProperty("nota_fiscal")]
		public string NotaFiscal { get; set; }

		[Column("empresa_id")]
		[JsonProperty("empresa_id")]
		[ReferenciaModel(typeof(Core.Empresas.Empresa))]
		[Indexed]
		public int EmpresaID { get; set; }

		[Column("enviado_representada")]
		[JsonProperty("enviado_representada")]
		public bool EnviadoRepresentada { get; set; }

		[Column("contato_nome")]
		[JsonProperty("contato_nome")]
		public string ContatoNome { get; set; }

		[Column("representada_comissao")]
		[JsonProperty("representada_comissao")]
		public decimal? RepresentadaComissao { get; set; }

		[Column("transportadora_nome")]
		[JsonProperty("transportadora_nome")]
		public string TransportadoraNome { get; set; }

		[Column("valor_total_comissao")]
		[JsonProperty("valor_total_comissao")]
		public decimal? ValorTotalComissao { get; set; }

		[Column("percentual_total_comissao")]
		[JsonProperty("percentual_total_comissao")]
		public decimal? PercentualTotalComissao { get; set; }

		[Column("percentual_comissao_empresa")]
		[JsonProperty("percentual_comissao_empresa")]
		public decimal? PercentualComissaoEmpresa { get; set; }

		[Column("valor_comissao_empresa")]
		[JsonProperty("valor_comissao_empresa")]
		public decimal? ValorComissaoEmpresa { get; set; }

		[Column("data_ultima_comissao_recebida")]
		[JsonProperty("data_ultima_comissao_recebida")]
		public DateTime? DataUltimaComissaoRecebida { get; set; }

		[Column("valor_comissao_recebida")]
		[JsonProperty("valor_comissao_recebida")]
		public decimal? ValorComissaoRecebida { get; set; }

		[Column("valor_total_recebido")]
		[JsonProperty("valor_total_recebido")]
		public decimal? ValorTotalRecebido { get; set; }

		[Column("status_faturamento")]
		[JsonProperty("status_faturamento")]
		public string Faturamento { get; set; }

		[Column("resumido")]
		[JsonProperty("pedido_resumido")]
		public bool Resumido { get; set; }

		[Column("rentabilidade")]
		[JsonProperty("rentabilidade")]
		public int? Rentabilidade { get; set; }

		[Column("status_b2b")]
		[JsonProperty("status_b2b")]
		public int? StatusB2B { get; set; }

		[Column("origem")]
		[JsonProperty("origem")]
		public int? Origem { get; set; }

		[Column("politica_pedido_json")]
		[JsonProperty("politica_pedido_json")]
		public string PoliticaPedidoJson { get; set; }

		[Column("valor_frete")]
		[JsonProperty("valor_frete")]
		public decimal? ValorFrete { get; set; }

		[Column("rastreamento")]
		[JsonProperty("rastreamento")]
		public string Rastreamento { get; set; }

		/// <summary>
		/// Stored only as a SQLite column: without JsonProperty it is left out of JSON. It is
		/// marked obsolete in favour of TotalSaldoFlex.
		/// </summary>
		[Obsolete("TotalSaldoFlex")]
		[Column("total_de_descontos_do_vendedor")]
		public decimal? TotalDeDescontosDoVendedor { get; set; }

		[Column("total_saldo_flex")]
		[JsonProperty("total_saldo_flex")]
		public decimal? TotalSaldoFlex { get; set; }

		[Column("cupom_desconto")]
		[JsonProperty("cupom_desconto")]
		public string CupomDesconto { get; set; }

		/// <summary>
		/// Decoded from PoliticaPedidoJson on every read, so each call returns a new list and
		/// adding to that list changes nothing; assign a whole list through the setter instead.
		/// Null or empty JSON gives an empty list, and malformed JSON is logged and also treated as
		/// empty.
		/// </summary>
		[Ignore]
		public List<int> PoliticaPedido
		{
			get
			{
				List<int> result;
				try
				{
					result = (string.IsNullOrEmpty(this.PoliticaPedidoJson) ? new List<int>() : JsonConvert.DeserializeObject<List<int>>(this.PoliticaPedidoJson));
				}
				catch (Exception ex)
				{
					DevLogGateway.LogarErro(ex, new Dictionary<string, string>
					{
						{
							"PoliticaPedidoJson",
							this.PoliticaPedidoJson
						}
					});
					result = new List<int>();
				}
				return result;
			}
			set
			{
				// Writing the IDs also drops the cached PoliticasDoPedido, so those policies are
				// reloaded for the new IDs.
				this.PoliticaPedidoJson = JsonConvert.SerializeObject(value);
				this._cachePoliticasDoPedido = null;
			}
		}

		/// <summary>
		/// Tag IDs of the client with ClienteID. They are fetched on first read and kept until the
		/// setter replaces them.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public List<int> IdsDasTags
		{
			get
			{
				List<int> idsDasTags = this._idsDasTags;
				return idsDasTags ?? (this._idsDasTags = (from t in VinculoDeTagDeClientesGatewaySQLiteFactory.Make().ObterTagsDoCliente(this.ClienteID)
				select t.TagId).ToList<int>());
			}
			set
			{
				this._idsDasTags = value;
			}
		}

		/// <summary>
		/// True when PoliticaPedidoJson decodes to at least one policy ID.
		/// </summary>
		[Ignore]
		public bool PoliticasDevemSerConsideradas
		{
			get
			{
				return this.PoliticaPedido.Any<int>();
			}
		}

		/// <summary>
		/// Loaded once from the policy gateway for this order and then cached. Assigning
		/// PoliticaPedido clears the cache, and CloneIgnorandoItens fills it directly.
		/// </summary>
		[Ignore]
		public List<PoliticaDeDescontoStruct> PoliticasDoPedido
		{
			get
			{
				List<PoliticaDeDescontoStruct> cachePoliticasDoPedido = this._cachePoliticasDoPedido;
				return cachePoliticasDoPedido ?? (this._cachePoliticasDoPedido = new PoliticaDeDescontosGatewaySQLite().ObterPoliticasAssociadasAoPedido(this));
			}
			private set
			{
				this._cachePoliticasDoPedido = value;
			}
		}

		/// <summary>
		/// Adds up Quantidade over Itens inside a transaction and keeps the sum in
		/// _quantidadeTotal, which CloneIgnorandoItens copies.
		/// </summary>
		public decimal QuantidadeTotal
		{
			get
			{
				MobileBD.bd.database.RunInTransaction(delegate
				{
					this._quantidadeTotal = this.Itens.Sum((ItemPedido i) => i.Quantidade);
				});
				return this._quantidadeTotal;
			}
		}

		[Ignore]
		[JsonIgnore]
		public bool Gerado
		{
			get
			{
				// Status "2" marks a concluded order, the same test as IsConcluido.
				return this.Status == "2";
			}
		}

		/// <summary>
		/// Returns the local and online identifiers as strings, to attach to log entries.
		/// </summary>
		public IDictionary<string, string> DicionarioParaLog()
		{
			return new Dictionary<string, string>
			{
				{
					"ID",
					this.ID.ToString()
				},
				{
					"OnlineID",
					this.OnlineID.ToString()
				},
				{
					"Numero",
					this.Numero.ToString()
				},
				{
					"OnlineNumero",
					this.OnlineNumero.ToString()
				}
			};
		}

		/// <summary>
		/// Builds a new quote from this order and returns it saved. The copy takes client,
		/// represented company, payment, contact, carrier, notes and freight from this order. Each
		/// item is then re-created under current rules, and at the end the payment condition,
		/// policies, totals and custom fields are settled. An item is left out when the client
		/// can't access its category, when its product is not a Produto, is inactive or deleted, or
		/// when the zero-price validation returns true.
		/// </summary>
		public Pedido DuplicarPedido()
		{
			// Logged company ID, used to build the ST calculator below.
			int id = Sessao.sessao.EmpresaLogada.ID;
			Pedido pedido = new Pedido();
			pedido.Status = "1";
			pedido.CriadorID = this.CriadorID;
			pedido.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
			// Saved before the client is set, so the ST recalculation in
			// AlterarClienteDoPedidoQuandoClienteNaoFoiExcluido can target the copy's ID and the
			// copied items can take it as PedidoID.
			pedido.Salvar();
			Cliente cliente = this.ObterClienteDoPedido();
			// When the client exists and is not deleted, its data is copied into the duplicate.
			// Otherwise the duplicate keeps ClienteID 0.
			this.AlterarClienteDoPedido(pedido, cliente);
			Representada representada = this.ObterRepresentadaDoPedido();
			// Same check for the represented company. Copying it also sets the duplicate's
			// profitability configuration and its current policies.
			this.AlterarRepresentadaDoPedido(pedido, representada);
			pedido.OnlineNumero = 0;
			// The copy points back to the source only when the source has an online ID. A source
			// with only a local record leaves PedidoOrigemId null.
			pedido.PedidoOrigemId = (this.EhPedidoOnline ? new int?(this.OnlineID) : null);
			pedido.DataEmissao = DateTime.Today;
			// Faturamento "0" is what StatusFaturamento shows as awaiting billing, and that status
			// is hidden from the user.
			pedido.Faturamento = "0";
			pedido.TipoPedidoId = this.TipoPedidoId;
			pedido.CondicaoPagamento = this.CondicaoPagamento;
			pedido.CondicaoPagamentoID = this.CondicaoPagamentoID;
			pedido.FormaPagamentoID = this.FormaPagamentoID;
			pedido.ContatoID = this.ContatoID;
			pedido.ContatoNome = this.ContatoNome;
			pedido.TransportadoraID = this.TransportadoraID;
			pedido.TransportadoraNome = this.TransportadoraNome;
			pedido.InformacoesAdicionais = this.InformacoesAdicionais;
			pedido.ValorFrete = this.ValorFrete;
			// The delivery address is copied only when the source's EnderecoEntregaId still
			// matches a non-deleted additional address of the client. Otherwise the copy has no
			// delivery address.
			if (((cliente != null) ? cliente.EnderecosAdicionais : null) != null)
			{
				EnderecoAdicional enderecoAdicional = cliente.EnderecosAdicionais.Where((EnderecoAdicional x) => x.ID == this.EnderecoEntregaId.GetValueOrDefault() && this.EnderecoEntregaId != null && !x.Excluido).FirstOrDefault<EnderecoAdicional>();
				if (enderecoAdicional != null)
				{
					pedido.EnderecoEntregaId = this.EnderecoEntregaId;
					pedido.EnderecoEntregaNumero = this.EnderecoEntregaNumero;
					pedido.EnderecoEntregaEndereco = this.EnderecoEntregaEndereco;
					pedido.EnderecoEntregaComplemento = this.EnderecoEntregaComplemento;
					pedido.EnderecoEntregaEstado = this.EnderecoEntregaEstado;
					pedido.EnderecoEntregaCep = this.EnderecoEntregaCep;
					pedido.EnderecoEntregaCidade = this.EnderecoEntregaCidade;
					pedido.EnderecoEntregaBairro = this.EnderecoEntregaBairro;
				}
			}
			pedido.TotalSaldoFlex = this.TotalSaldoFlex;
			// Items are handled oldest first, by ascending ID. AdicionarItemParaDuplicar puts each
			// one at the front, so the copy's cached list ends up newest first, the same as a list
			// loaded from the database.
			IOrderedEnumerable<ItemPedido> orderedEnumerable = from x in this.Itens
			orderby x.ID
			select x;
			CalcularAliquotaDeSTUsecase calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(id);
			// Price tables the client may use with this represented company. An item keeps its own
			// table only if that table is in this list.
			List<ITabelaPreco> todasAsTabelasLiberadas = ListarTabelasDePrecoLiberadasUsecaseFactory.Make().Executar(this.ClienteID, this.RepresentadaID).ToList<ITabelaPreco>();
			// IDs of the categories open to the client under the logged company's plan. Items in
			// any other category are skipped.
			List<int> idsDasCategoriasQueOClientePossuiAcesso = ObterCategoriasQueOClientePossuiAcessoUsecaseFactory.Make().Executar(Sessao.sessao.EmpresaLogada.Plano, this.ClienteID, this.RepresentadaID).Select((ICategoria a) => a.ID).ToList<int>();
			ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase validacaoService = ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory.Make();
			// Caches the grade snapshot ID for each aggregator product, so items that share an
			// aggregator call the gateway once. For example, three items with ProdutoAgregadorId 7
			// make one ObterIdPorProdutoId(7) call, and the other two reuse its result.
			Dictionary<int, int> gradesV3 = new Dictionary<int, int>();
			IProdutoGradeSnapshotGateway produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
			// Promotions in force now for the represented company. They are loaded once and
			// matched against every item's product.
			List<IPolitica> promocoesEmVigencia = new PoliticaGatewaySQLite(DateTime.Now).ConsultarPoliticas(false, true, true, new int?(pedido.RepresentadaID)).ToList<IPolitica>();
			foreach (ItemPedido item in orderedEnumerable)
			{
				if (this.ClientePossuiAcessoACategoriaDoProduto(item.Produto?.CategoriaID, idsDasCategoriasQueOClientePossuiAcesso))
				{
					Produto produto = item.Produto as Produto;
					if (produto != null && !validacaoService.Executar(item, false) && produto.Ativo && !produto.Excluido)
					{
						ItemCatalogo itemCatalogo = new ItemCatalogo
						{
							ItemPedido = new ItemPedido(),
							Produto = produto
						};
						// The new item is saved once before its fields are filled, so it is
						// already stored when AdicionarItemParaDuplicar reads its ID for the
						// policy rules.
						itemCatalogo.ItemPedido.Salvar();
						// Keeps the item's price table if it is still released; otherwise uses the
						// first released table.
						itemCatalogo.ItemPedido.TabelaPrecoID = this.ObterIdDaTabelDePrecoParaDuplicarItemDoPedido(todasAsTabelasLiberadas, item);
						pedido.AdicionarItemParaDuplicar(itemCatalogo);
						// Builds the copy's discount list from the source item's discounts through
						// the permitted-discounts use case.
						List<decimal> descontosPermitidos = ObterAcrescimosEDescontosPermitidosUsercaseFactory.Make().Executar(this.RepresentadaID, Sessao.sessao.ColaboradorId, item.Descontos);
						ItemPedidoStruct itemPedidoStruct = new ItemPedidoStruct
						{
							Descontos = descontosPermitidos,
							PrecoFinal = item.PrecoFinal,
							ProdutoPrecoTabela = item.ProdutoPrecoTabela,
							RegrasItemPedidoPromocao = item.RegrasItemPedidoPromocao,
							RegrasItemPedidoPolitica = item.RegrasItemPedidoPolitica
						};
						// The struct carries the source item's prices and rules together with the
						// derived discounts. If the limit check fails, the copy gets no discounts
						// at all rather than part of the list.
						bool descontosValidos = this.ValidarAcrescimosEDescontosPermitidos(itemPedidoStruct);
						itemCatalogo.ItemPedido.Descontos = (descontosValidos ? descontosPermitidos : new List<decimal>());
						itemCatalogo.ItemPedido.ST = item.ST;
						itemCatalogo.ItemPedido.GradeString = item.GradeString;
						itemCatalogo.ItemPedido.InformacoesAdicionais = item.InformacoesAdicionais;
						itemCatalogo.ItemPedido.PrecoMinimo = produto.PrecoMinimo;
						itemCatalogo.ItemPedido.Quantidade = item.Quantidade;
						itemCatalogo.ItemPedido.QuantidadeGradeString = item.QuantidadeGradeString;
						itemCatalogo.ItemPedido.Quantidades = item.Quantidades;
						itemCatalogo.ItemPedido.CotacaoMoeda = item.CotacaoMoeda;
						itemCatalogo.ItemPedido.ProdutoPesoDimensoesUnitario = item.ProdutoPesoDimensoesUnitario;
						itemCatalogo.ItemPedido.ProdutoLargura = item.ProdutoLargura;
						itemCatalogo.ItemPedido.ProdutoAltura = item.ProdutoAltura;
						itemCatalogo.ItemPedido.ProdutoComprimento = item.ProdutoComprimento;
						itemCatalogo.ItemPedido.ProdutoMultiplo = item.ProdutoMultiplo;
						itemCatalogo.ItemPedido.ProdutoAgregadorId = item.ProdutoAgregadorId;
						itemCatalogo.ItemPedido.TotalSaldoFlex = item.TotalSaldoFlex;
						itemCatalogo.ItemPedido.GrupoGrades = item.GrupoGrades;
						itemCatalogo.ItemPedido.ProdutoGradeSnapshotID = item.ProdutoGradeSnapshotID;
						// A grade V3 item gets the current snapshot ID of its aggregator product
						// instead of the source's snapshot. A null aggregator is looked up as 0.
						if (itemCatalogo.ItemPedido.UsaGradeV3())
						{
							int val;
							if (gradesV3.TryGetValue(item.ProdutoAgregadorId.GetValueOrDefault(), out val))
							{
								itemCatalogo.ItemPedido.ProdutoGradeSnapshotID = new int?(val);
							}
							else
							{
								int produtoGradeSnapshotID = produtoGradeSnapshotGateway.ObterIdPorProdutoId(item.ProdutoAgregadorId.GetValueOrDefault());
								gradesV3[item.ProdutoAgregadorId.GetValueOrDefault()] = produtoGradeSnapshotID;
								itemCatalogo.ItemPedido.ProdutoGradeSnapshotID = new int?(produtoGradeSnapshotID);
							}
						}
						itemCatalogo.ItemPedido.ProdutoNome = item.ProdutoNome;
						// Replaces the copy's promotion rules with the rules of promotions in
						// force now.
						Pedido.PropagaPoliticasAtuaisParaOItemDuplicado(pedido.RepresentadaID, produto, itemCatalogo, promocoesEmVigencia);
						// A price changed by hand is kept. Otherwise the table price is fetched
						// again and becomes both the table price and the final price. For example,
						// an unchanged item whose table now lists 105 gets 105 in both fields,
						// whatever its old price was.
						if (ItemTevePrecoAlteradoManualmente.Executar(item))
						{
							itemCatalogo.ItemPedido.PrecoFinal = item.PrecoFinal;
						}
						else
						{
							decimal precoDeTabela = Pedido.ObtemPrecoDeTabelaDoItemDuplicado(item, itemCatalogo.ItemPedido.TabelaPrecoID, produto);
							itemCatalogo.ItemPedido.ProdutoPrecoTabela = precoDeTabela;
							itemCatalogo.ItemPedido.PrecoFinal = precoDeTabela;
						}
						// ST is recalculated from this order and the source item, and it replaces
						// the ST copied earlier.
						CalculoAliquotaST calculoAliquotaST = calcularAliquotaDeSTUsecase.Executar(this, item, true);
						itemCatalogo.ItemPedido.ST = new decimal?(calculoAliquotaST.AliquotaST);
						itemCatalogo.ItemPedido.ConfiguracaoICMSSTID = calculoAliquotaST.ConfiguracaoICMSSTID;
						// ProdutoPrecoTabelaPadrao records the product's own list price, apart
						// from the chosen table.
						itemCatalogo.ItemPedido.ProdutoPrecoTabelaPadrao = produto.PrecoTabela;
					}
				}
			}
			// Runs after all items are added, so the profitability configuration is chosen for the
			// finished copy.
			AlterarConfiguracaoDeRentabilidadeDoPedidoUsecaseFactory.Make(pedido.EmpresaID, pedido).Executar(new int?(pedido.RepresentadaID));
			// The payment condition copied from the source is removed when the copy's product
			// total is below the condition's minimum, when the client has no access to it, or when
			// it is deleted. A condition ID whose row is missing is kept.
			if (this.CondicaoPagamentoID > 0)
			{
				CondicaoPagamento condicaoPagamento = MobileBD.bd.GetItem<CondicaoPagamento>(this.CondicaoPagamentoID);
				if (condicaoPagamento != null)
				{
					bool valorMinimoAtingido = VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make().Executar(pedido.TotalEmProdutos(), condicaoPagamento.ValorMinimo);
					bool clientePossuiAcesso = ClientePossuiAcessoACondicaoDePagamentoFactory.Make(pedido.EmpresaID, Sessao.sessao.EmpresaLogada.Plano).Executar(pedido.CondicaoPagamentoID, pedido.RepresentadaID, pedido.ClienteID);
					if (!valorMinimoAtingido || !clientePossuiAcesso || condicaoPagamento.Excluido)
					{
						Pedido.RemoverCondicaoDePagamentoDoPedido(pedido);
					}
				}
			}
			// If the represented company now has pre-registered conditions but the copy has none
			// selected (ID 0), any free-text condition copied from the source is cleared.
			if (Pedido.CondicaoEraLivreMasVirouPreCadastrada(pedido))
			{
				Pedido.RemoverCondicaoDePagamentoDoPedido(pedido);
			}
			// The use case returns the order with refreshed discount policies, cast back to
			// Pedido. From here pedido2 is the object that is recalculated, saved with its items
			// in one transaction, and given copies of the source's custom fields.
			Pedido pedido2 = (Pedido)AtualizarPoliticasDeDescontoDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(pedido);
			pedido2.RecalcularCamposSemSalvar();
			pedido2.SalvarPedidoEItensEmTransacao();
			DuplicarCamposCustomDoPedido.Executar(this, pedido2);
			return pedido2;
		}

		/// <summary>
		/// True only when the use case reports that the item's discounts and surcharges stay within
		/// the logged collaborator's limit for this represented company.
		/// </summary>
		private bool ValidarAcrescimosEDescontosPermitidos(IItemPedido item)
		{
			return ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, new ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter()).Executar(Sessao.sessao.ColaboradorId, this.RepresentadaID, item).Extrapolou == LimiteDeDescontoEnum.NaoExtrapolou;
		}

		/// <summary>
		/// True when conditions are pre-registered for the order's represented company and the
		/// order has none selected (CondicaoPagamentoID 0).
		/// </summary>
		private static bool CondicaoEraLivreMasVirouPreCadastrada(Pedido pedido)
		{
			return CondicaoPagamentoSQLiteGatewayFactory.Make(pedido.EmpresaID).PossuiCondicoesPreCadastradas(pedido.RepresentadaID) && pedido.CondicaoPagamentoID == 0;
		}

		/// <summary>
		/// Clears both the text and the ID, so no old condition name remains.
		/// </summary>
		private static void RemoverCondicaoDePagamentoDoPedido(Pedido pedido)
		{
			pedido.CondicaoPagamento = string.Empty;
			pedido.CondicaoPagamentoID = 0;
		}

		/// <summary>
		/// A product with no category (null or 0) is always allowed. Otherwise the client's
		/// category list must contain its category.
		/// </summary>
		private bool ClientePossuiAcessoACategoriaDoProduto(int? categoriaIdDoProduto, List<int> idsDasCategoriasQueOClientePossuiAcesso)
		{
			return categoriaIdDoProduto.GetValueOrDefault() == 0 || idsDasCategoriasQueOClientePossuiAcesso.Contains(categoriaIdDoProduto.Value);
		}

		/// <summary>
		/// Keeps the item's own table when it is still released; otherwise returns the first
		/// released table. First throws InvalidOperationException when no table is released.
		/// </summary>
		private int ObterIdDaTabelDePrecoParaDuplicarItemDoPedido(List<ITabelaPreco> todasAsTabelasLiberadas, ItemPedido item)
		{
			if (todasAsTabelasLiberadas.Any((ITabelaPreco tabela) => tabela.ID == item.TabelaPrecoID))
			{
				return item.TabelaPrecoID;
			}
			return todasAsTabelasLiberadas.First<ITabelaPreco>().ID;
		}

		private void AlterarRepresentadaDoPedido(Pedido pedidoDuplicado, Representada representada)
		{
			if (this.RepresentadaNaoEstaNulaOuExcluida(representada))
			{
				this.AtribuirRepresentadaAoPedido(pedidoDuplicado, representada);
				return;
			}
			this.AtribuirZeroARepresentada();
		}

		private void AtribuirZeroARepresentada()
		{
			this.RepresentadaID = 0;
		}

		/// <summary>
		/// Order matters: DesnormalizarRepresentada sets the duplicate's RepresentadaID before the
		/// profitability configuration and current policies are resolved for it. The catalog cache
		/// is cleared last.
		/// </summary>
		private void AtribuirRepresentadaAoPedido(Pedido pedidoDuplicado, Representada representada)
		{
			pedidoDuplicado.DesnormalizarRepresentada(representada);
			AlterarConfiguracaoDeRentabilidadeDoPedidoUsecaseFactory.Make(pedidoDuplicado.EmpresaID, this).Executar(new int?(pedidoDuplicado.RepresentadaID));
			AssociarPoliticasVigentesAoPedidoUsecaseFactory.Make().Executar(pedidoDuplicado);
			Sessao.sessao.EmpresaLogada.LimparCacheDoCatalogo();
		}

		private bool RepresentadaNaoEstaNulaOuExcluida(Representada representada)
		{
			return representada != null && !representada.Excluido;
		}

		/// <summary>
		/// Reads the current row for RepresentadaID. The result is null when no row exists.
		/// </summary>
		private Representada ObterRepresentadaDoPedido()
		{
			return MobileBD.bd.GetItem<Representada>(this.RepresentadaID);
		}

		private void AlterarClienteDoPedido(Pedido pedidoDuplicado, Cliente cliente)
		{
			if (Pedido.ClienteNaoEstaNuloOuExcluido(cliente))
			{
				Pedido.AlterarClienteDoPedidoQuandoClienteNaoFoiExcluido(pedidoDuplicado, cliente);
				return;
			}
			this.AtribuirZeroAoClienteIDQuandoClienteFoiExcluido();
		}

		private void AtribuirZeroAoClienteIDQuandoClienteFoiExcluido()
		{
			this.ClienteID = 0;
		}

		private static bool ClienteNaoEstaNuloOuExcluido(Cliente cliente)
		{
			return cliente != null && !cliente.Excluido;
		}

		/// <summary>
		/// Reads the current row for ClienteID. The result is null when no row exists.
		/// </summary>
		private Cliente ObterClienteDoPedido()
		{
			return MobileBD.bd.GetItem<Cliente>(this.ClienteID);
		}

		/// <summary>
		/// Copies the client's data into the duplicate. When the company has the "Configuracao ST"
		/// beta feature, it also recalculates item ST rates for the duplicate's ID. It then clears
		/// the item cache and recomputes totals without saving.
		/// </summary>
		private static void AlterarClienteDoPedidoQuandoClienteNaoFoiExcluido(Pedido pedidoDuplicado, Cliente cliente)
		{
			pedidoDuplicado.DesnormalizarCliente(cliente);
			AcessoRecursoBetaGateway acessoRecursoBetaGateway = new AcessoRecursoBetaGateway(Sessao.sessao.EmpresaLogada.ID);
			if (acessoRecursoBetaGateway.TemAcessoARecurso("Configuracao ST"))
			{
				RecalcularAliquotaDosItensDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(pedidoDuplicado.ID, pedidoDuplicado.ClienteID);
			}
			pedidoDuplicado.LimparCacheDosItens();
			pedidoDuplicado.RecalcularCamposSemSalvar();
		}

		/// <summary>
		/// Promotion rules are looked up by the aggregator product when there is one, otherwise by
		/// the product itself. The product's RegrasAplicadas and combined promotion percentage are
		/// updated, and each matching rule becomes a RegraItemPedido carrying its first tier's
		/// discount. The projection is lazy, so rules are built when they are enumerated; a rule
		/// with no tiers makes First throw at that point.
		/// </summary>
		private static void PropagaPoliticasAtuaisParaOItemDuplicado(int representadaID, Produto produto, ItemCatalogo itemCatalogo, List<IPolitica> politicasEmPromocao)
		{
			int? produtoAgregadorId;
			int id;
			if ((produtoAgregadorId = produto.ProdutoAgregadorId) != null)
			{
				id = produtoAgregadorId.GetValueOrDefault();
			}
			else
			{
				id = produto.ID;
			}
			produto.RegrasAplicadas = Pedido.ObterRegraDePromocaoDoProduto(id, politicasEmPromocao);
			produto.PercentualDeDescontosDasPromocoes = Pedido.ObterPercentualDeDescontosDasPromocoes(produto);
			IEnumerable<RegraItemPedido> regrasItemPedidoPromocao = from regra in produto.RegrasAplicadas
			select new RegraItemPedido
			{
				Desconto = regra.Escalonamento.First<IEscalonamentoStruct>().Desconto,
				RegraID = regra.ID
			};
			itemCatalogo.ItemPedido.RegrasItemPedidoPromocao = regrasItemPedidoPromocao;
		}

		/// <summary>
		/// Returns every rule, across all given policies, whose product list contains produtoId.
		/// Each rule ID's products are computed once and reused when the same rule ID appears
		/// again. A repeated rule that matches is added once for each time it appears.
		/// </summary>
		public static List<IRegra> ObterRegraDePromocaoDoProduto(int produtoId, List<IPolitica> promocoes)
		{
			Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
			List<IRegra> list = new List<IRegra>();
			foreach (IPolitica politica in promocoes)
			{
				foreach (IRegra regra in politica.Regras)
				{
					List<int> list2;
					if (!dictionary.TryGetValue(regra.ID, out list2))
					{
						list2 = PoliticaEntity.ObterProdutosIDsDaRegra(regra).ToList<int>();
						dictionary.Add(regra.ID, list2);
					}
					if (list2.Contains(produtoId))
					{
						list.Add(regra);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Takes the first tier's discount of each applied rule and combines them with
		/// DescontoEntity.SomarPercentuaisDeDesconto. With no applied rules, an empty list is
		/// passed.
		/// </summary>
		public static decimal ObterPercentualDeDescontosDasPromocoes(Produto produto)
		{
			List<decimal> percentuaisDeDesconto = (from r in produto.RegrasAplicadas
			select r.Escalonamento.First<IEscalonamentoStruct>().Desconto).ToList<decimal>();
			DescontoEntity descontoEntity = new DescontoEntity();
			return descontoEntity.SomarPercentuaisDeDesconto(percentuaisDeDesconto);
		}

		/// <summary>
		/// A price changed by hand is returned as it is. Otherwise the price is read from the given
		/// table through the product-price use case.
		/// </summary>
		private static decimal ObtemPrecoDeTabelaDoItemDuplicado(IItemPedido itemOriginal, int tabelaDePrecoId, IProduto produto)
		{
			if (ItemTevePrecoAlteradoManualmente.Executar(itemOriginal))
			{
				return itemOriginal.PrecoFinal;
			}
			ITabelaPreco tabela = TabelaPrecoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID).ObterPorID(tabelaDePrecoId);
			return ObterPrecoDoProdutoUsecaseFactory.Make().Executar(produto, tabela);
		}

		public void AtualizarConfiguracaoDeRentabilidadeDoPedido(int configuracaoRentabilidadeID)
		{
			// Stores the chosen configuration ID without saving.
			this.ConfiguracaoRentabilidadeID = new int?(configuracaoRentabilidadeID);
		}

		/// <summary>
		/// Maps Status to a label and colours, and an empty Status counts as "1". "0" is cancelled,
		/// "1" is a quote and "2" is concluded; any other number leaves text and colours unset but
		/// still marked visible. A Status that is not a number makes int.Parse throw.
		/// </summary>
		public StatusPedidoStruct StatusPedido
		{
			get
			{
				StatusPedidoStruct statusPedidoStruct = new StatusPedidoStruct
				{
					id = (string.IsNullOrEmpty(this.Status) ? 1 : int.Parse(this.Status)),
					DeveSerExibidoAoUsuario = true
				};
				int id = statusPedidoStruct.id;
				if (id != 0)
				{
					if (id != 1)
					{
						if (id == 2)
						{
							statusPedidoStruct.texto = "Concluído";
							statusPedidoStruct.cor = "#01cd78";
							statusPedidoStruct.corTexto = "#FFFFFF";
						}
					}
					else
					{
						statusPedidoStruct.texto = "Em orçamento";
						statusPedidoStruct.cor = "#edd24e";
						statusPedidoStruct.corTexto = "#FFAF7D13";
					}
				}
				else
				{
					statusPedidoStruct.texto = "Cancelado";
					statusPedidoStruct.cor = "#F75E5E";
					statusPedidoStruct.corTexto = "#FFFFFF";
				}
				return statusPedidoStruct;
			}
		}

		public bool IsOnline
		{
			get
			{
				return this.OnlineID > 0;
			}
		}

		public bool IsConcluido
		{
			get
			{
				return this.Status == "2";
			}
		}

		public bool IsFaturado
		{
			// Billed only when the order is concluded and Faturamento is "2". A billing value on a
			// quote that is not concluded does not count.
			get
			{
				return this.IsConcluido && this.Faturamento == "2";
			}
		}

		/// <summary>
		/// An empty or non-numeric Faturamento counts as 0, awaiting billing, which is hidden from
		/// the user. 1 is partly billed and 2 is billed, and both are shown.
		/// </summary>
		public StatusPedidoStruct StatusFaturamento
		{
			get
			{
				int faturamento;
				StatusPedidoStruct statusPedidoStruct = new StatusPedidoStruct
				{
					id = (int.TryParse(this.Faturamento, out faturamento) ? faturamento : 0)
				};
				int id = statusPedidoStruct.id;
				if (id != 0)
				{
					if (id != 1)
					{
						if (id == 2)
						{
							statusPedidoStruct.texto = "Faturado";
							statusPedidoStruct.cor = "#FF8330";
							statusPedidoStruct.DeveSerExibidoAoUsuario = true;
						}
					}
					else
					{
						statusPedidoStruct.texto = "Parcialmente Faturado";
						statusPedidoStruct.cor = "#FF8330";
						statusPedidoStruct.DeveSerExibidoAoUsuario = true;
					}
				}
				else
				{
					statusPedidoStruct.texto = "Aguardando Faturamento";
					statusPedidoStruct.cor = "";
					statusPedidoStruct.DeveSerExibidoAoUsuario = false;
				}
				return statusPedidoStruct;
			}
		}

		/// <summary>
		/// Queries the database on each read. Returns the creating collaborator's name, or an empty
		/// string when the row is not found.
		/// </summary>
		public string EmitidoPor
		{
			get
			{
				Colaborador item = MobileBD.bd.GetItem<Colaborador>(this.CriadorID);
				if (item == null)
				{
					return string.Empty;
				}
				return item.Nome;
			}
		}

		/// <summary>
		/// Interface view of Itens, built as a new list on each read. Adding to it or removing from
		/// it does not change the cached items.
		/// </summary>
		List<IItemPedido> IPedido.Itens
		{
			get
			{
				List<IItemPedido> list = new List<IItemPedido>();
				foreach (ItemPedido item in this.Itens)
				{
					list.Add(item);
				}
				return list;
			}
		}

		/// <summary>
		/// Loaded once for each cache lifetime: this order's non-deleted items for the logged
		/// company, newest ID first. A PedidoOnline reads its own item table. Several methods
		/// insert into or replace entries in this same list, so it can hold unsaved changes until
		/// LimparCacheDosItens discards it.
		/// </summary>
		[Ignore]
		public List<ItemPedido> Itens
		{
			get
			{
				if (this._cacheItens == null)
				{
					int empresaID = Sessao.sessao.EmpresaLogada.ID;
					if (this is PedidoOnline)
					{
						IEnumerable<ItemPedidoOnline> source = MobileBD.bd.database.Table<ItemPedidoOnline>().Where((ItemPedidoOnline i) => i.PedidoID == this.ID && i.EmpresaID == empresaID && !i.Excluido).OrderByDescending((ItemPedidoOnline i) => i.ID).ToList<ItemPedidoOnline>();
						this._cacheItens = source.ToList<ItemPedido>();
					}
					else
					{
						this._cacheItens = (from i in MobileBD.bd.database.Table<ItemPedido>()
						where i.PedidoID == this.ID && i.EmpresaID == empresaID && !i.Excluido
						orderby i.ID descending
						select i).ToList<ItemPedido>();
					}
				}
				return this._cacheItens;
			}
		}

		/// <summary>
		/// Replaces the cached list outright without saving anything.
		/// </summary>
		public void AlterarItens(List<ItemPedido> itens)
		{
			this._cacheItens = itens;
		}

		/// <summary>
		/// Runs as one transaction. It makes sure the order exists, resets item IPI in the database
		/// for the new client, copies the client's data and saves. It then recalculates ST when the
		/// beta feature is on, reloads items and recomputes totals. A Suframa client gets IPI 0 on
		/// every item; otherwise each item's IPI is restored from its product row, or set to 0 when
		/// no value is found.
		/// </summary>
		public void AlterarCliente(Core.Clientes.Cliente cliente)
		{
			MobileBD.bd.database.RunInTransaction(delegate
			{
				this.IniciarPedido();
				// The UPDATE is keyed by pedido_id, so it only runs for an order that has an ID.
				if (this.ID > 0)
				{
					string text = string.Empty;
					if (Pedido.ClientePossuiSuframa(cliente))
					{
						text = "UPDATE pedidos_itempedido\n\t\t\t\t\t\t\t\tSET produto_ipi = 0\n\t\t\t\t\t\t\t\tWHERE pedido_id = ? ";
					}
					else
					{
						text = "UPDATE pedidos_itempedido\n\t\t\t\t\t\t\t\tSET produto_ipi = (\n\t\t\t\t\t\t\t\t\tSELECT COALESCE(MAX(p.ipi), 0)\n\t\t\t\t\t\t\t\t\tFROM representadas_produto p\n\t\t\t\t\t\t\t\t\tWHERE p.id = pedidos_itempedido.produto_id\n\t\t\t\t\t\t\t\t) WHERE pedido_id = ? ";
					}
					if (!string.IsNullOrWhiteSpace(text))
					{
						MobileBD.bd.database.Execute(text, new object[]
						{
							this.ID
						});
						// Items in memory still carry the old IPI, so the cache is dropped to
						// reload them.
						this.LimparCacheDosItens();
					}
				}
				this.DesnormalizarCliente(cliente);
				this.Salvar();
				AcessoRecursoBetaGateway acessoRecursoBetaGateway = new AcessoRecursoBetaGateway(Sessao.sessao.EmpresaLogada.ID);
				if (acessoRecursoBetaGateway.TemAcessoARecurso("Configuracao ST"))
				{
					RecalcularAliquotaDosItensDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(this.ID, this.ClienteID);
				}
				// Cleared again after the ST recalculation, so RecalcularCampos reads the item
				// rows as they are now.
				this.LimparCacheDosItens();
				this.RecalcularCampos();
			});
		}

		public void AlterarCliente()
		{
			// This overload has no client. It only makes sure the order is started and saved.
			this.IniciarPedido();
		}

		private static bool ClientePossuiSuframa(Core.Clientes.Cliente cliente)
		{
			// A Suframa value of only whitespace counts as none.
			return !string.IsNullOrWhiteSpace(cliente.Suframa);
		}

		/// <summary>
		/// Copies the client's fields and caches the client for the Cliente property, without
		/// saving. ContatoID is reset to 0 while ContatoNome stays as it is. A null client throws
		/// NullReferenceException.
		/// </summary>
		public void DesnormalizarCliente(Core.Clientes.Cliente cliente)
		{
			this._cliente = cliente;
			this.ClienteID = cliente.ID;
			this.ClienteRazaoSocial = cliente.RazaoSocial;
			this.ClienteNomeFantasia = cliente.NomeFantasia;
			this.ClienteCNPJ = cliente.CNPJ;
			this.ClienteInscricaoEstadual = cliente.InscricaoEstadual;
			this.ClienteSuframa = cliente.Suframa;
			this.ClienteRua = cliente.Rua;
			this.ClienteNumero = cliente.Numero;
			this.ClienteComplemento = cliente.Complemento;
			this.ClienteCEP = cliente.CEP;
			this.ClienteBairro = cliente.Bairro;
			this.ClienteCidade = cliente.Cidade;
			this.ClienteEstado = cliente.Estado;
			this.ClienteTipoPessoa = cliente.Tipo;
			this.ContatoID = 0;
		}

		public void AlterarRepresentada(Representada representada)
		{
			// In one transaction it starts the order if it is new and copies the represented
			// company. It then picks that company's profitability configuration and current
			// policies, saves, and clears the logged company's catalog cache. The profitability
			// and policy steps come after DesnormalizarRepresentada so they see the new
			// RepresentadaID.
			MobileBD.bd.database.RunInTransaction(delegate
			{
				this.IniciarPedido();
				this.DesnormalizarRepresentada(representada);
				AlterarConfiguracaoDeRentabilidadeDoPedidoUsecaseFactory.Make(this.EmpresaID, this).Executar(new int?(this.RepresentadaID));
				AssociarPoliticasVigentesAoPedidoUsecaseFactory.Make().Executar(this);
				this.Salvar();
				Sessao.sessao.EmpresaLogada.LimparCacheDoCatalogo();
			});
		}

		private void DesnormalizarRepresentada(Representada representada)
		{
			this.RepresentadaID = representada.ID;
			this.RepresentadaRazaoSocial = representada.RazaoSocial;
			this.RepresentadaNomeFantasia = representada.NomeFantasia;
		}

		/// <summary>
		/// Acts only on a new order (ID 0): it becomes a quote ("1") created by the logged
		/// collaborator for the logged company, dated today, and is saved. An existing order is
		/// left as it is, so later calls have no further effect.
		/// </summary>
		internal void IniciarPedido()
		{
			MobileBD.bd.database.RunInTransaction(delegate
			{
				if (this.ID == 0)
				{
					this.Status = "1";
					this.CriadorID = Sessao.sessao.ColaboradorId;
					this.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
					this.DataEmissao = DateTime.Now.Date;
					this.Salvar();
				}
			});
		}

		/// <summary>
		/// The input is copied first, so it is read only once even if it is lazy or changes in the
		/// meantime. Items are added one by one and totals are recalculated once at the end. The
		/// cache is then dropped, so the next read reloads from the database.
		/// </summary>
		public void AdicionarItens(IEnumerable<ItemCatalogo> itens)
		{
			List<ItemCatalogo> copiaDaListaParaGarantirImutabilidade = itens.ToList<ItemCatalogo>();
			MobileBD.bd.database.RunInTransaction(delegate
			{
				foreach (ItemCatalogo item in copiaDaListaParaGarantirImutabilidade)
				{
					this.AdicionarItem(item);
				}
				this.RecalcularCampos();
				this.LimparCacheDosItens();
			});
		}

		/// <summary>
		/// Changes only the in-memory list. A new item goes to the front; a stored item replaces
		/// the entry with its ID, or goes to the front if none has that ID. Items must be
		/// ItemPedido, or the cast throws.
		/// </summary>
		public void AdicionarItemSemGravarNoBancoDeDados(IItemPedido itemPedido)
		{
			itemPedido.Pedido = this;
			if (itemPedido.IsNovoRegistro())
			{
				this.Itens.Insert(0, (ItemPedido)itemPedido);
				return;
			}
			this.InserirOuAtualizarPorItemPedidoId(itemPedido);
		}

		private void InserirOuAtualizarPorItemPedidoId(IItemPedido itemPedido)
		{
			// Find returns null when no entry has the ID, so IndexOf gives -1 and the item is
			// inserted.
			int indice = this.Itens.IndexOf(this.Itens.Find((ItemPedido item) => item.ID == itemPedido.ID));
			if (indice == -1)
			{
				this.Itens.Insert(0, (ItemPedido)itemPedido);
				return;
			}
			this.Itens[indice] = (ItemPedido)itemPedido;
		}

		/// <summary>
		/// Works like AdicionarItemSemGravarNoBancoDeDados, except that a new item is matched by
		/// product. Validating an unsaved item again therefore replaces its earlier copy instead of
		/// adding a second one.
		/// </summary>
		public void AtualizarItemParaValidacaoSemGravarNoBancoDeDados(IItemPedido itemPedido)
		{
			itemPedido.Pedido = this;
			if (itemPedido.IsNovoRegistro())
			{
				this.InserirOuAtualizarPorProdutoId(itemPedido);
				return;
			}
			this.InserirOuAtualizarPorItemPedidoId(itemPedido);
		}

		/// <summary>
		/// Replaces an entry only when the first entry with the same product also has the same ID;
		/// otherwise inserts. For example, an unsaved item for product 5 replaces an unsaved
		/// product 5 entry with a matching ID. If the first product 5 entry is the stored item 12,
		/// the new one is added in front and both remain.
		/// </summary>
		private void InserirOuAtualizarPorProdutoId(IItemPedido itemPedido)
		{
			int indice = this.Itens.IndexOf(this.Itens.Find((ItemPedido item) => item.ProdutoID == itemPedido.ProdutoID));
			if (indice == -1)
			{
				this.Itens.Insert(0, (ItemPedido)itemPedido);
				return;
			}
			if (this.Itens[indice].ID == itemPedido.ID)
			{
				this.Itens[indice] = (ItemPedido)itemPedido;
				return;
			}
			this.Itens.Insert(0, (ItemPedido)itemPedido);
		}

		public void RemoverItemSemGravarNoBancoDeDados(IItemPedido item)
		{
			// Removes from the in-memory list only; nothing is written.
			this.Itens.Remove((ItemPedido)item);
		}

		/// <summary>
		/// Stamps the order, the company and a copy of the product's data onto the item, saves it,
		/// rebuilds its policy rules with the item's ID, and saves again. It then puts the item at
		/// the front of the cached list. Totals are not recomputed here; AdicionarItens does that
		/// afterwards.
		/// </summary>
		public void AdicionarItem(ItemCatalogo item)
		{
			MobileBD.bd.database.RunInTransaction(delegate
			{
				item.ItemPedido.PedidoID = this.ID;
				item.ItemPedido.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
				item.ItemPedido.ProdutoID = item.Produto.ID;
				item.ItemPedido.ProdutoCodigo = item.Produto.Codigo;
				item.ItemPedido.ProdutoNome = (string.IsNullOrWhiteSpace(item.ItemPedido.ProdutoNome) ? item.Produto.Nome : item.ItemPedido.ProdutoNome);
				// Table ID 0 means no price table: the product's own list price is rounded through
				// PrecoTabela.Arredondar. Otherwise the table supplies the price.
				if (item.ItemPedido.TabelaPrecoID == 0)
				{
					item.ItemPedido.ProdutoPrecoTabela = PrecoTabela.Arredondar(item.Produto.PrecoTabela);
				}
				else
				{
					TabelaPreco tabelaPreco = MobileBD.bd.GetItem<TabelaPreco>(item.ItemPedido.TabelaPrecoID);
					item.ItemPedido.ProdutoPrecoTabela = tabelaPreco.BuscarPrecoProduto(item.Produto);
				}
				item.ItemPedido.ProdutoComissao = item.Produto.Comissao;
				item.ItemPedido.ProdutoUnidade = item.Produto.Unidade;
				item.ItemPedido.ProdutoIPI = item.Produto.IPI;
				// A client with Suframa gets IPI 0, the same rule as the update in AlterarCliente.
				if (!string.IsNullOrWhiteSpace(this.ClienteSuframa))
				{
					item.ItemPedido.ProdutoIPI = new decimal?(0);
				}
				item.ItemPedido.ProdutoTipoIPI = item.Produto.TipoIPI;
				item.ItemPedido.ProdutoMoeda = item.Produto.Moeda;
				item.ItemPedido.ProdutoPesoBruto = item.Produto.PesoBruto;
				item.ItemPedido.PrecoMinimo = item.Produto.PrecoMinimo;
				// Saved before the rules are rebuilt and again after, so the rebuilt rules carry
				// the item's stored ID.
				item.ItemPedido.Salvar();
				IEnumerable<RegraItemPedido> regrasItemPedidoPolitica = from regraItemPedido in item.ItemPedido.RegrasItemPedidoPolitica
				select new RegraItemPedido
				{
					Desconto = regraItemPedido.Desconto,
					ItemPedidoID = item.ItemPedido.ID,
					Regra = regraItemPedido.Regra,
					RegraID = regraItemPedido.RegraID
				};
				item.ItemPedido.RegrasItemPedidoPolitica = regrasItemPedidoPolitica;
				item.ItemPedido.Salvar();
				this.Itens.Insert(0, item.ItemPedido);
			});
		}

		/// <summary>
		/// Same stamping as AdicionarItem, but with no saves and no transaction. DuplicarPedido
		/// saves the whole order and its items at the end.
		/// </summary>
		public void AdicionarItemParaDuplicar(ItemCatalogo item)
		{
			item.ItemPedido.PedidoID = this.ID;
			item.ItemPedido.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
			item.ItemPedido.ProdutoID = item.Produto.ID;
			item.ItemPedido.ProdutoCodigo = item.Produto.Codigo;
			item.ItemPedido.ProdutoNome = (string.IsNullOrWhiteSpace(item.ItemPedido.ProdutoNome) ? item.Produto.Nome : item.ItemPedido.ProdutoNome);
			if (item.ItemPedido.TabelaPrecoID == 0)
			{
				item.ItemPedido.ProdutoPrecoTabela = PrecoTabela.Arredondar(item.Produto.PrecoTabela);
			}
			else
			{
				TabelaPreco tabelaPreco = MobileBD.bd.GetItem<TabelaPreco>(item.ItemPedido.TabelaPrecoID);
				item.ItemPedido.ProdutoPrecoTabela = tabelaPreco.BuscarPrecoProduto(item.Produto);
			}
			item.ItemPedido.ProdutoComissao = item.Produto.Comissao;
			item.ItemPedido.ProdutoUnidade = item.Produto.Unidade;
			item.ItemPedido.ProdutoIPI = item.Produto.IPI;
			if (!string.IsNullOrWhiteSpace(this.ClienteSuframa))
			{
				item.ItemPedido.ProdutoIPI = new decimal?(0);
			}
			item.ItemPedido.ProdutoTipoIPI = item.Produto.TipoIPI;
			item.ItemPedido.ProdutoMoeda = item.Produto.Moeda;
			item.ItemPedido.ProdutoPesoBruto = item.Produto.PesoBruto;
			item.ItemPedido.PrecoMinimo = item.Produto.PrecoMinimo;
			IEnumerable<RegraItemPedido> regrasItemPedidoPolitica = from regraItemPedido in item.ItemPedido.RegrasItemPedidoPolitica
			select new RegraItemPedido
			{
				Desconto = regraItemPedido.Desconto,
				ItemPedidoID = item.ItemPedido.ID,
				Regra = regraItemPedido.Regra,
				RegraID = regraItemPedido.RegraID
			};
			item.ItemPedido.RegrasItemPedidoPolitica = regrasItemPedidoPolitica;
			this.Itens.Insert(0, item.ItemPedido);
		}

		public void AlterarItem(ItemPedido item)
		{
			// Saves the item, reloads the items and recomputes totals in one transaction.
			MobileBD.bd.database.RunInTransaction(delegate
			{
				item.Salvar();
				this.LimparCacheDosItens();
				this.RecalcularCampos();
			});
		}

		/// <summary>
		/// Soft delete: the row stays with Excluido set, and the Itens query filters it out on the
		/// next reload.
		/// </summary>
		public void ExcluirItem(ItemPedido item)
		{
			MobileBD.bd.database.RunInTransaction(delegate
			{
				item.Excluido = true;
				item.Salvar();
				this.LimparCacheDosItens();
				this.RecalcularCampos();
			});
		}

		public void CancelarPedido()
		{
			MobileBD.bd.database.RunInTransaction(delegate
			{
				// StatusPedido shows Status "0" as cancelled. Items are not changed.
				this.Status = "0";
				this.Salvar();
			});
		}

		public void RecalcularCampos()
		{
			// Recomputes and then saves, both inside RodarEmTransacao.
			RodarEmTransacao.Executar(delegate()
			{
				this.RecalcularCamposSemSalvar();
				this.Salvar();
			});
		}

		/// <summary>
		/// Total comes from ObterTotal.DoPedido. Profitability is worked out from the current items
		/// with this order as the presenter, and both presenter methods below store the resulting
		/// value in Rentabilidade. Nothing is saved.
		/// </summary>
		public void RecalcularCamposSemSalvar()
		{
			this.Total = ObterTotal.DoPedido(this);
			DeterminarRentabilidadeDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, this).Executar(this.Itens.Cast<IItemPedido>().ToList<IItemPedido>(), this.ConfiguracaoRentabilidadeID);
		}

		/// <summary>
		/// Showing and hiding store the same value, so visibility itself is not recorded here.
		/// </summary>
		void IVisibilidadeRentabilidadePresenter.MostrarRentabilidade(RentabilidadeEnum rentabilidade)
		{
			this.Rentabilidade = new int?((int)rentabilidade);
		}

		public void EsconderRentabilidade(RentabilidadeEnum rentabilidade)
		{
			this.Rentabilidade = new int?((int)rentabilidade);
		}

		/// <summary>
		/// Rewrites PoliticaPedidoJson from its decoded form before saving, so null or malformed
		/// JSON is stored as an empty list. Stock movements for the order are saved after the order
		/// row.
		/// </summary>
		public override void Salvar()
		{
			this.PoliticaPedidoJson = JsonConvert.SerializeObject(this.PoliticaPedido);
			base.Salvar();
			MovimentacaoEstoqueGatewaySQLiteFactory.Make().SalvarMovimentacoes(this);
		}

		public void SalvarPedidoEItens()
		{
			// Items first, then the order. This is not a transaction unless called through
			// SalvarPedidoEItensEmTransacao.
			foreach (ItemPedido itemPedido in this.Itens)
			{
				itemPedido.Salvar();
			}
			this.Salvar();
		}

		public void SalvarPedidoEItensEmTransacao()
		{
			RodarEmTransacao.Executar(new Action(this.SalvarPedidoEItens));
		}

		/// <summary>
		/// Replaces multi-value custom fields in one transaction. Every existing link is marked
		/// deleted and saved, then the new values are saved. The order row is first saved with
		/// base.Salvar, which skips the policy JSON rewrite done by the Salvar override.
		/// </summary>
		public void SalvarCamposDeValorMultiplo(IEnumerable<CampoCustomPedido> camposDeValorMultiplo)
		{
			RodarEmTransacao.Executar(delegate
			{
				base.Salvar();
				List<CampoCustomPedido> list = (from i in CampoCustomPedido.BuscarCamposDeValorMultiplo(this).SelectMany((KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> i) => i.Vinculos())
				select i).ToList<CampoCustomPedido>();
				foreach (CampoCustomPedido campoCustomPedido in list)
				{
					campoCustomPedido.Excluido = true;
				}
				this.Salvar(list);
				this.Salvar(camposDeValorMultiplo);
			});
		}

		/// <summary>
		/// Saves the order row, then each custom field with PedidoID set to this order, then stock
		/// movements. A null collection saves only the order and the movements.
		/// </summary>
		public void Salvar(IEnumerable<CampoCustomPedido> camposCustomPedido)
		{
			RodarEmTransacao.Executar(delegate
			{
				base.Salvar();
				if (camposCustomPedido != null)
				{
					foreach (CampoCustomPedido campoCustomPedido in camposCustomPedido)
					{
						campoCustomPedido.PedidoID = this.ID;
						campoCustomPedido.Salvar();
					}
				}
				MovimentacaoEstoqueGatewaySQLiteFactory.Make().SalvarMovimentacoes(this);
			});
		}

		/// <summary>
		/// Concludes the order (Status "2") and saves only when header validation passes. The
		/// validation result is returned in both cases.
		/// </summary>
		public ResultadoGeracaoPedido GerarPedido(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
		{
			ResultadoGeracaoPedido resultadoVDO = new ValidacaoCabecalhoPedido().ValidarGerarPedido(cabecalhoDoPedido);
			if (resultadoVDO.Valido)
			{
				this.Status = "2";
				this.Salvar();
			}
			return resultadoVDO;
		}

		public static IEnumerable<Core.Pedidos.Pedido> Buscar(FiltroPedidos filtroPedidos, string pesquisa, int limiteDeRegistros)
		{
			// Searches with the V1 merge of offline and online lists.
			return Core.Pedidos.Pedido.BuscarPedidosV1(filtroPedidos, pesquisa, limiteDeRegistros);
		}

		/// <summary>
		/// DateTime.MaxValue and int.MaxValue as cursor values ask for the first page.
		/// </summary>
		public static IEnumerable<Core.Pedidos.Pedido> BuscarV2(FiltroPedidos filtroPedidos, string pesquisa, int limiteDeRegistros)
		{
			return (from Core.Pedidos.Pedido p in PedidoGatewaySQLiteFactory.Make(Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID).BuscarPedidos(pesquisa, limiteDeRegistros, filtroPedidos, DateTime.MaxValue, int.MaxValue, int.MaxValue, null)
			select p).ToList<Core.Pedidos.Pedido>();
		}

		private static IEnumerable<Core.Pedidos.Pedido> BuscarPedidosV1(FiltroPedidos filtroPedidos, string pesquisa, int limiteOnline)
		{
			IPedidoGateway pedidoGatewaySQLite = PedidoGatewaySQLiteFactory.Make(Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID);
			List<Core.Pedidos.Pedido> list = (from Core.Pedidos.Pedido p in pedidoGatewaySQLite.BuscarPedidosOffline(pesquisa)
			select p).ToList<Core.Pedidos.Pedido>();
			if (filtroPedidos == FiltroPedidos.Todos || filtroPedidos == FiltroPedidos.Online)
			{
				List<PedidoOnline> list2 = (from PedidoOnline p in pedidoGatewaySQLite.BuscarPedidosOnline(pesquisa, limiteOnline)
				select p).ToList<PedidoOnline>();
				HashSet<int> idsDosPedidosOnline = new HashSet<int>(from p in list2
				select p.ID);
				list.RemoveAll((Core.Pedidos.Pedido p) => idsDosPedidosOnline.Contains(p.OnlineID));
				list.AddRange(list2);
				if (filtroPedidos == FiltroPedidos.Online)
				{
					return from p in list
					where p.OnlineNumero != 0
					orderby p.DataEmissao descending, p.ID descending
					select p;
				}
				return from p in list
				orderby p.DataEmissao descending, p.Numero descending
				select p;
			}
			else
			{
				return from p in list
				where p.OnlineNumero == 0
				orderby p.DataEmissao descending, p.ID descending
				select p;
			}
		}

		/// <summary>
		/// Next page after a cursor made of the last date and the last offline and online IDs seen.
		/// A clienteId limits the page to that client and ignores pesquisa and filtroPedidos.
		/// </summary>
		public static IEnumerable<Core.Pedidos.Pedido> BuscarProximaPagina(FiltroPedidos filtroPedidos, string pesquisa, int limiteDeRegistros, DateTime ultimaData, int ultimoIdOffline, int ultimoIdOnline, int? clienteId = null)
		{
			IPedidoGateway pedidoGatewaySQLite = PedidoGatewaySQLiteFactory.Make(Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID);
			if (clienteId != null)
			{
				int valueOrDefault = clienteId.GetValueOrDefault();
				return (from Core.Pedidos.Pedido p in pedidoGatewaySQLite.BuscarPedidosDoCliente(valueOrDefault, limiteDeRegistros, ultimaData, ultimoIdOffline, ultimoIdOnline)
				select p).ToList<Core.Pedidos.Pedido>();
			}
			return (from Core.Pedidos.Pedido p in pedidoGatewaySQLite.BuscarPedidos(pesquisa, limiteDeRegistros, filtroPedidos, ultimaData, ultimoIdOffline, ultimoIdOnline, null)
			select p).ToList<Core.Pedidos.Pedido>();
		}

		public static int ObterQuantidade(string pesquisa, StatusDoPedido? status = null)
		{
			// Counts matching orders, optionally for one status.
			return PedidoGatewaySQLiteFactory.Make(Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID).BuscarQuantidade(pesquisa, status);
		}

		/// <summary>
		/// For example, a concluded order numbered 15 gives "Pedido #15", and an unnumbered quote
		/// gives "Orçamento".
		/// </summary>
		public override string ToString()
		{
			string text = this.DescricaoPedidoOuOrcamento;
			if (this.Numero > 0)
			{
				text = text + " #" + this.Numero.ToString();
			}
			return text;
		}

		public string DescricaoPedidoOuOrcamento
		{
			get
			{
				if (!this.IsConcluido)
				{
					return "Orçamento";
				}
				return "Pedido";
			}
		}

		public static Core.Pedidos.Pedido BuscarPedidoPorID(int id)
		{
			// Checks the local table first and tries PedidoOnline only when no Pedido row has the
			// ID. Null means neither table has it.
			return MobileBD.bd.GetItem<Core.Pedidos.Pedido>(id) ?? MobileBD.bd.GetItem<PedidoOnline>(id);
		}

		/// <summary>
		/// First non-deleted configuration row, or null when there is none.
		/// </summary>
		public ConfiguracaoPedido Configuracao()
		{
			List<object> list = new List<object>
			{
				false
			};
			return MobileBD.bd.database.Query<ConfiguracaoPedido>("\n                SELECT *\n                FROM pedidos_configuracaopedido\n                WHERE excluido = ? ", list.ToArray()).FirstOrDefault<ConfiguracaoPedido>();
		}

		/// <summary>
		/// A summarized order returns Total as it is. Otherwise the items' SubtotalSemDesconto
		/// values are added up.
		/// </summary>
		public decimal TotalSemDesconto()
		{
			if (this.Resumido)
			{
				return this.Total;
			}
			decimal total = 0m;
			foreach (ItemPedido itemPedido in this.Itens)
			{
				total += itemPedido.SubtotalSemDesconto;
			}
			return total;
		}

		/// <summary>
		/// Discount is the gap between the undiscounted total and the product total, for example
		/// 500 - 450 = 50.
		/// </summary>
		public decimal TotalDesconto()
		{
			return this.TotalSemDesconto() - this.TotalEmProdutos();
		}

		decimal IPedido.TotalEmProdutos
		{
			get
			{
				return this.TotalEmProdutos();
			}
		}

		public decimal TotalEmProdutos()
		{
			return ObterTotalEmProdutos.DoPedido(this);
		}

		/// <summary>
		/// True as soon as any item has ST above zero. A null ST counts as none.
		/// </summary>
		public bool PossuiST()
		{
			foreach (ItemPedido itemPedido in this.Itens)
			{
				decimal? st = itemPedido.ST;
				if (st != null)
				{
					st = itemPedido.ST;
					if (st.GetValueOrDefault() > 0m & st != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same scan, applied to ProdutoIPI.
		/// </summary>
		public bool possuiIPI()
		{
			foreach (ItemPedido itemPedido in this.Itens)
			{
				decimal? produtoIPI = itemPedido.ProdutoIPI;
				if (produtoIPI != null)
				{
					produtoIPI = itemPedido.ProdutoIPI;
					if (produtoIPI.GetValueOrDefault() > 0m & produtoIPI != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Whole days since the latest emission date across local and online orders; a local order
		/// must be strictly later to win. With both tables empty the reference is now, so the
		/// result is 0. For example, a latest emission 3.5 days ago gives 3.
		/// </summary>
		public static int DiasEmitiuUltimoPedido()
		{
			Core.Pedidos.Pedido pedido = MobileBD.bd.database.Table<Core.Pedidos.Pedido>().OrderByDescending((Core.Pedidos.Pedido x) => x.DataEmissao).Take(1).FirstOrDefault<Core.Pedidos.Pedido>();
			PedidoOnline pedidoOnline = MobileBD.bd.database.Table<PedidoOnline>().OrderByDescending((PedidoOnline x) => x.DataEmissao).Take(1).FirstOrDefault<PedidoOnline>();
			DateTime dateTime = DateTime.Now;
			if (pedidoOnline != null)
			{
				dateTime = pedidoOnline.DataEmissao;
			}
			if (pedido != null && (pedidoOnline == null || pedido.DataEmissao > dateTime))
			{
				dateTime = pedido.DataEmissao;
			}
			return DateTime.Now.Subtract(dateTime).Days;
		}

		/// <summary>
		/// Deep copy of the order and its items. The header copy starts with an empty item cache,
		/// and each item is cloned and pointed at the copy, so later edits do not touch the
		/// original.
		/// </summary>
		public IPedido Clone()
		{
			Core.Pedidos.Pedido pedido = (Core.Pedidos.Pedido)this.CloneIgnorandoItens();
			List<ItemPedido> list = new List<ItemPedido>();
			foreach (ItemPedido itemPedido in this.Itens.ToList<ItemPedido>())
			{
				ItemPedido copia = (ItemPedido)itemPedido.Clone();
                copia.Pedido = pedido;
				list.Add(copia);
			}
			pedido.Itens.AddRange(list);
			return pedido;
		}

		/// <summary>
		/// Copies the header fields, caches and ID into a new instance. Reading Itens on it loads
		/// the stored items for the same ID, and Clear then leaves an empty but non-null cache. The
		/// copy therefore does not reload items until LimparCacheDosItens. Reading
		/// PoliticasDoPedido here loads the policies if they are not cached yet.
		/// </summary>
		public IPedido CloneIgnorandoItens()
		{
			Core.Pedidos.Pedido pedido = new Core.Pedidos.Pedido
			{
				_quantidadeTotal = this._quantidadeTotal,
				AlteradoOffline = this.AlteradoOffline,
				CadastradoOffline = this.CadastradoOffline,
				CamposAlterados = this.CamposAlterados,
				ClienteBairro = this.ClienteBairro,
				ClienteCEP = this.ClienteCEP,
				ClienteCidade = this.ClienteCidade,
				ClienteCNPJ = this.ClienteCNPJ,
				ClienteComplemento = this.ClienteComplemento,
				ClienteEstado = this.ClienteEstado,
				ClienteID = this.ClienteID,
				ClienteInscricaoEstadual = this.ClienteInscricaoEstadual,
				ClienteNomeFantasia = this.ClienteNomeFantasia,
				ClienteNumero = this.ClienteNumero,
				ClienteRazaoSocial = this.ClienteRazaoSocial,
				ClienteRua = this.ClienteRua,
				ClienteSuframa = this.ClienteSuframa,
				CondicaoPagamento = this.CondicaoPagamento,
				CondicaoPagamentoID = this.CondicaoPagamentoID,
				ConfiguracaoRentabilidadeID = this.ConfiguracaoRentabilidadeID,
				ContatoID = this.ContatoID,
				ContatoNome = this.ContatoNome,
				CriadorID = this.CriadorID,
				DataDeCriacao = this.DataDeCriacao,
				DataEmissao = this.DataEmissao,
				DataUltimaComissaoRecebida = this.DataUltimaComissaoRecebida,
				EmpresaID = this.EmpresaID,
				EnviadoRepresentada = this.EnviadoRepresentada,
				Etapa = this.Etapa,
				Faturamento = this.Faturamento,
				FormaPagamentoID = this.FormaPagamentoID,
				InformacoesAdicionais = this.InformacoesAdicionais,
				NotaFiscal = this.NotaFiscal,
				Numero = this.Numero,
				OnlineID = this.OnlineID,
				OnlineNumero = this.OnlineNumero,
				Origem = this.Origem,
				PercentualComissaoEmpresa = this.PercentualComissaoEmpresa,
				PercentualTotalComissao = this.PercentualTotalComissao,
				Rentabilidade = this.Rentabilidade,
				RepresentadaComissao = this.RepresentadaComissao,
				RepresentadaID = this.RepresentadaID,
				RepresentadaNomeFantasia = this.RepresentadaNomeFantasia,
				RepresentadaRazaoSocial = this.RepresentadaRazaoSocial,
				Resumido = this.Resumido,
				_cliente = this._cliente,
				Status = this.Status,
				StatusB2B = this.StatusB2B,
				Total = this.Total,
				TransportadoraID = this.TransportadoraID,
				TransportadoraNome = this.TransportadoraNome,
				TipoPedidoId = this.TipoPedidoId,
				ValorComissaoEmpresa = this.ValorComissaoEmpresa,
				ValorComissaoRecebida = this.ValorComissaoRecebida,
				ValorTotalComissao = this.ValorTotalComissao,
				ValorTotalRecebido = this.ValorTotalRecebido,
				ID = this.ID,
				UltimaAlteracao = this.UltimaAlteracao,
				PoliticaPedidoJson = this.PoliticaPedidoJson,
				PoliticasDoPedido = this.PoliticasDoPedido,
				EnderecoEntregaId = this.EnderecoEntregaId,
				EnderecoEntregaEndereco = this.EnderecoEntregaEndereco,
				EnderecoEntregaNumero = this.EnderecoEntregaNumero,
				EnderecoEntregaBairro = this.EnderecoEntregaBairro,
				EnderecoEntregaCidade = this.EnderecoEntregaCidade,
				EnderecoEntregaCep = this.EnderecoEntregaCep,
				EnderecoEntregaComplemento = this.EnderecoEntregaComplemento,
				EnderecoEntregaEstado = this.EnderecoEntregaEstado,
				ValorFrete = this.ValorFrete,
				Rastreamento = this.Rastreamento,
				TotalSaldoFlex = this.TotalSaldoFlex,
				PedidoOrigemId = this.PedidoOrigemId
			};
			pedido.Itens.Clear();
			return pedido;
		}

		/// <summary>
		/// The next read of Itens queries the database again, and unsaved changes in memory are
		/// lost.
		/// </summary>
		public void LimparCacheDosItens()
		{
			this._cacheItens = null;
		}

		/// <summary>
		/// First page of a client's orders, using the maximum cursor values.
		/// </summary>
		public static IEnumerable<Core.Pedidos.Pedido> BuscarPedidosDoCliente(int clienteId, int limiteDeRegistros)
		{
			return (from Core.Pedidos.Pedido p in PedidoGatewaySQLiteFactory.Make(Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID).BuscarPedidosDoCliente(clienteId, limiteDeRegistros, DateTime.MaxValue, int.MaxValue, int.MaxValue)
			select p).ToList<Core.Pedidos.Pedido>();
		}

		/// <summary>
		/// Cached client; see the Cliente property.
		/// </summary>
		private ICliente _cliente;

		private List<int> _idsDasTags;

		/// <summary>
		/// Null means the policies must be loaded again.
		/// </summary>
		private List<PoliticaDeDescontoStruct> _cachePoliticasDoPedido;

		/// <summary>
		/// Last sum computed by QuantidadeTotal.
		/// </summary>
		private decimal _quantidadeTotal;

		/// <summary>
		/// Null until Itens is read, and null again after LimparCacheDosItens.
		/// </summary>
		private List<ItemPedido> _cacheItens;
	}
}
