/*
 * Represents one order line both as a SQLite row in pedidos_itempedido and as an opt-in JSON
 * object, keeping copies of product fields next to the foreign keys. Related Produto, Pedido and
 * Grade records are loaded lazily from MobileBD.bd and cached in private fields. Per-grade
 * quantities move both ways between QuantidadeGradeString, a '|'-separated list of 'key:quantity'
 * entries, and the Quantidades dictionary. CarregarGradesEQuantidades parses that string, and
 * AtualizarStringGradesEQuantidade rewrites it along with the total Quantidade. Discounts and rule
 * lists are also kept in text columns and exposed as typed collections by parsing on read and
 * serializing on write.
 */
using Core.CasasDecimais;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Produtos;
using Core.Produtos.Grades;
using Core.Produtos.Grades.V3;
using Core.Sincronizacao;
using Core.TabelasDePreco;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Core.Pedidos
{
    [Table("pedidos_itempedido")]
    [JsonObject(MemberSerialization.OptIn)]
    public partial class ItemPedido : ModelBase, IItemPedido
    {
        /// <summary>
        /// Text columns start empty rather than null, so Descontos can split DescontosString and
        /// grade loading sees an empty QuantidadeGradeString, which leads it to build a zeroed
        /// grid. CotacaoMoeda starts at 1.
        /// </summary>
        public ItemPedido()
        {
            GradeString = string.Empty;
            DescontosString = string.Empty;
            InformacoesAdicionais = string.Empty;
            ProdutoCodigo = string.Empty;
            ProdutoNome = string.Empty;
            ProdutoUnidade = string.Empty;
            ProdutoTipoIPI = string.Empty;
            ProdutoMoeda = string.Empty;
            CotacaoMoeda = 1.0m;
            QuantidadeGradeString = string.Empty;
            _descontoEntity = new DescontoEntity();
        }

        #region Atributos
        private readonly DescontoEntity _descontoEntity;
        /// <summary>
        /// Cached product. It stays null when the lookup in Produto found no row, and
        /// _jaConsultouProdutoNobanco stops that lookup from running again.
        /// </summary>
        private Produto _produto;
        private IPedido _pedido;
        /// <summary>
        /// Filled by CarregarGradesEQuantidades or GerarGradesZeradas. Null means not loaded yet;
        /// an empty list means loaded with nothing usable, and that state is never reloaded.
        /// </summary>
        private List<IGrade> _gradesCores;
        private List<IGrade> _gradesTamanhos;
        /// <summary>
        /// Quantity per grade key, with keys taken from GradesKey.ToString.
        /// AtualizarStringGradesEQuantidade mirrors it into QuantidadeGradeString.
        /// </summary>
        private Dictionary<string, decimal> _quantidade;
        private string _regrasItemPedidoPoliticaJson;

        /// <summary>
        /// Parsed form of _regrasItemPedidoPoliticaJson. It is built on the first read of
        /// RegrasItemPedidoPolitica and cleared whenever the JSON setter runs.
        /// </summary>
        private IEnumerable<IRegraItemPedido> _regrasItemPedidoPolitica;

        #endregion

        #region Propriedades

        [Column("ordem")]
        [JsonProperty("ordem")]
        public int? Ordem { get; set; }

        [Column("quantidade")]
        [JsonProperty("quantidade")]
        public decimal Quantidade { get; set; }

        [Column("grade_string")]
        [JsonProperty("grade_string")]
        public string GradeString { get; set; }

        [Column("configuracao_icms_st_id")]
        [JsonProperty("configuracao_icms_st_id")]
        public int? ConfiguracaoICMSSTID { get; set; }

        [Column("descontos_integracao")]
        [JsonProperty("descontos_integracao")]
        public string DescontosString { get; set; }

        /// <summary>
        /// Mapped to a column but has no JsonProperty, so it is stored locally and left out of the
        /// JSON payload.
        /// </summary>
        [Column("total_de_descontos_do_vendedor")]
        [Obsolete("TotalSaldoFlex")]
        public decimal? TotalDeDescontosDoVendedor { get; set; }

        [Column("total_saldo_flex")]
        [JsonProperty("total_saldo_flex")]
        public decimal? TotalSaldoFlex { get; set; }

        [Column("preco_final")]
        [JsonProperty("preco_final")]
        public decimal PrecoFinal { get; set; }

        [Column("preco_minimo")]
        [JsonProperty("preco_minimo")]
        public decimal? PrecoMinimo { get; set; }

        /// <summary>
        /// ValorCotacao treats a zero or negative rate here as 1.
        /// </summary>
        [Column("cotacao_moeda")]
        [JsonProperty("cotacao_moeda")]
        public decimal CotacaoMoeda { get; set; }

        [Column("informacoes_adicionais")]
        [JsonProperty("informacoes_adicionais")]
        public string InformacoesAdicionais { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("produto_codigo"), Collation("NOCASE")]
        [JsonProperty("produto_codigo")]
        public string ProdutoCodigo { get; set; }

        [Column("produto_nome"), Collation("NOCASE")]
        [JsonProperty("produto_nome")]
        public string ProdutoNome { get; set; }

        [Column("produto_preco_tabela")]
        [JsonProperty("produto_preco_tabela")]
        public decimal ProdutoPrecoTabela { get; set; }

        [Column("produto_comissao")]
        [JsonProperty("produto_comissao")]
        public decimal? ProdutoComissao { get; set; }

        [Column("unidade")]
        [JsonProperty("unidade")]
        public string ProdutoUnidade { get; set; }

        [Column("produto_ipi")]
        [JsonProperty("produto_ipi")]
        public decimal? ProdutoIPI { get; set; }

        [Column("produto_peso_bruto")]
        [JsonProperty("produto_peso_bruto")]
        public decimal? ProdutoPesoBruto { get; set; }

        [Column("st")]
        [JsonProperty("st")]
        public decimal? ST { get; set; }

        private int? _produtoNcmId;

        /// <summary>
        /// Not stored. A null backing value falls back to the product's NCMID and keeps it, so
        /// later reads skip the lookup. If that value is also null, every read asks Produto again.
        /// Assigning null brings the fallback back.
        /// </summary>
        [Ignore]
        public int? ProdutoNcmId
        {
            get
            {
                return _produtoNcmId
                       ?? (_produtoNcmId = Produto?.NCMID);
            }
            set
            {
                _produtoNcmId = value;
            }
        }

        [Column("produto_tipo_ipi")]
        [JsonProperty("produto_tipo_ipi")]
        public string ProdutoTipoIPI { get; set; }

        [Column("moeda")]
        [JsonProperty("moeda")]
        public string ProdutoMoeda { get; set; }

        [Column("produto_agregador_id")]
        [JsonProperty("produto_agregador_id")]
        public int? ProdutoAgregadorId { get; set; }

        [Column("quantidade_grade_string")]
        [JsonProperty("quantidade_grade_string")]
        public string QuantidadeGradeString { get; set; }

        [Column("produto_grade_snapshot_id")]
        [JsonProperty("produto_grade_snapshot_id")]
        [ReferenciaModel(typeof(ProdutoGradeSnapshot))]
        public int? ProdutoGradeSnapshotID { get; set; }

        [Column("grupo_grades")]
        [JsonProperty("grupo_grades")]
        public string GrupoGrades { get; set; }

        [Indexed]
        [Column("pedido_id")]
        [JsonProperty("pedido_id")]
        [ReferenciaModel(typeof(Pedido))]
        public int PedidoID { get; set; }

        [Column("produto_id")]
        [JsonProperty("produto_id")]
        [ReferenciaModel(typeof(Produto))]
        [Indexed]
        public int ProdutoID { get; set; }

        [Column("tabela_preco_id")]
        [JsonProperty("tabela_preco_id")]
        [ReferenciaModel(typeof(TabelaPreco))]
        public int TabelaPrecoID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("regras_item_pedido_politica_json")]
        [JsonProperty("regras_item_pedido_politica_json")]
        public string RegrasItemPedidoPoliticaJson
        {
            get
            {
                return _regrasItemPedidoPoliticaJson;
            }
            set
            {
                _regrasItemPedidoPoliticaJson = value;
                //Limpa a cache da Propriedade
                _regrasItemPedidoPolitica = null;
            }
        }

        /// <summary>
        /// Defaults to an empty JSON array, so RegrasItemPedidoPromocao parses to an empty sequence
        /// on a new item.
        /// </summary>
        [Column("regras_item_pedido_json")]
        [JsonProperty("regras_item_pedido_json")]
        public string RegrasItemPedidoPromocaoJson { get; set; } = "[]";

        [Column("produto_agregador_nome")]
        [JsonProperty("produto_agregador_nome")]
        public string ProdutoAgregadorNome { get; set; }

        [Column("produto_agregador_codigo")]
        [JsonProperty("produto_agregador_codigo")]
        public string ProdutoAgregadorCodigo { get; set; }

        [Column("produto_agregador_imagem_principal")]
        [JsonProperty("produto_agregador_imagem_principal")]
        public string ProdutoAgregadorImagemPrincipal { get; set; }

        [Column("produto_nome_grade")]
        [JsonProperty("produto_nome_grade")]
        public string ProdutoNomeGrade { get; set; }

        [Column("produto_tipo")]
        [JsonProperty("produto_tipo")]
        public string ProdutoTipo { get; set; }

        [Column("produto_imagem_principal")]
        [JsonProperty("produto_imagem_principal")]
        public string ProdutoImagemPrincipal { get; set; }

        [Column("produto_preco_tabela_padrao")]
        [JsonProperty("produto_preco_tabela_padrao")]
        public decimal ProdutoPrecoTabelaPadrao { get; set; }

        [Column("produto_precos_especificos")]
        [JsonProperty("produto_precos_especificos")]
        public bool ProdutoPrecosEspecificos { get; set; }

        /// <summary>
        /// Set only by JSON deserialization and not stored in SQLite. These lists carry rules that
        /// arrive as objects in the payload, not as the JSON text columns.
        /// </summary>
        [Ignore]
        [JsonProperty("regras_item_pedido")]
        public List<RegraItemPedido> RegrasItemPedidoPromocaoQueVemDuranteASincronizacao { get; set; }

        [Ignore]
        [JsonProperty("regras_item_pedido_politicas")]
        public List<RegraItemPedido> RegrasItemPedidoPoliticaQueVemDuranteASincronizacao { get; set; }

        [Ignore]
        public IEnumerable<IRegraItemPedido> RegrasItemPedidoPromocao
        {
            get
            {
                try
                {
                    // Deserialized on every read with no caching, so each access returns new
                    // objects. A null column is read as an empty array.
                    return JsonConvert.DeserializeObject<IEnumerable<RegraItemPedido>>(RegrasItemPedidoPromocaoJson ?? "[]");
                }
                catch (TypeLoadException erro)
                {
                    // Only TypeLoadException is logged here, together with the raw JSON, before it
                    // is rethrown. Other parse errors propagate without being logged.
                    DevLogGateway.LogarErro(erro, new Dictionary<string, string>() { { "ValorJson", RegrasItemPedidoPromocaoJson } });
                    throw;
                }
            }
            set
            {
                RegrasItemPedidoPromocaoJson = JsonConvert.SerializeObject(value);
            }
        }

        [Ignore]
        public IEnumerable<IRegraItemPedido> RegrasItemPedidoPolitica
        {
            get
            {
                try
                {
                    // The first read parses the JSON into a list and keeps it. Later reads return
                    // that same instance until RegrasItemPedidoPoliticaJson is assigned again.
                    return _regrasItemPedidoPolitica
                            ?? (_regrasItemPedidoPolitica = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RegraItemPedido>>(RegrasItemPedidoPoliticaJson ?? "[]").ToList());
                }
                catch (Exception ex)
                {
                    // Any exception from parsing is logged with the raw JSON and rethrown
                    // unchanged.
                    DevLogGateway.LogarErro(ex, new Dictionary<string, string>() { { "json", RegrasItemPedidoPoliticaJson } });
                    throw;
                }
            }
            set
            {
                // Other IRegraItemPedido implementations are copied into RegraItemPedido with only
                // Desconto, ItemPedidoID, RegraID and Regra. As a result the serialized list holds
                // only RegraItemPedido objects.
                List<RegraItemPedido> lstConvertida = new List<RegraItemPedido>();
                foreach (var item in value)
                {
                    if (typeof(RegraItemPedido) != item.GetType())
                        lstConvertida.Add(new RegraItemPedido
                        {
                            Desconto = item.Desconto,
                            ItemPedidoID = item.ItemPedidoID,
                            RegraID = item.RegraID,
                            Regra = item.Regra
                        });
                    else
                        lstConvertida.Add(item as RegraItemPedido);

                }
                // Setting the JSON property clears the cache, so the converted list must be stored
                // after it. Swapping these two lines would leave the cache empty and force a
                // reparse on the next read.
                RegrasItemPedidoPoliticaJson = Newtonsoft.Json.JsonConvert.SerializeObject(lstConvertida);
                _regrasItemPedidoPolitica = lstConvertida;
            }
        }

        [Ignore]
        public IEnumerable<decimal> DescontosDePromocoes
        {
            get
            {
                // Projects each rule's Desconto over a new parse of the promotion JSON. It returns
                // null only if that JSON text deserializes to null.
                return RegrasItemPedidoPromocao?.Select(desc => desc.Desconto);
            }
        }

        [Ignore]
        public IEnumerable<decimal> DescontosDePoliticas
        {
            get
            {
                // Uses the cached policy list, so repeated reads do not reparse.
                return RegrasItemPedidoPolitica?.Select(desc => desc.Desconto);
            }
        }

        [Ignore]
        public IProduto Produto
        {
            get
            {
                if (_produto != null)
                {
                    return _produto;
                }

                // The flag limits a missing product to one query. Once a lookup has returned null,
                // later reads return null without touching the database.
                if (_jaConsultouProdutoNobanco)
                {
                    return _produto;
                }
                _jaConsultouProdutoNobanco = true;
                _produto = MobileBD.bd.GetItem<Produto>(ProdutoID);

                return _produto;
            }
        }

        private bool _jaConsultouProdutoNobanco;

        [Ignore]
        public int? CategoriaId
        {
            get
            {
                // Always yields a value despite the nullable type: 0 when the product is missing
                // or has no category.
                return Produto?.CategoriaID ?? 0;
            }
            set
            {
                // Desativado pois deve ser obtido apenas através do Produto
            }
        }

        [Column("produto_multiplo")]
        [JsonProperty("produto_multiplo")]
        public decimal? ProdutoMultiplo { get; set; }

        [Column("produto_altura")]
        [JsonProperty("produto_altura")]
        public decimal? ProdutoAltura { get; set; }

        [Column("produto_largura")]
        [JsonProperty("produto_largura")]
        public decimal? ProdutoLargura { get; set; }

        [Column("produto_comprimento")]
        [JsonProperty("produto_comprimento")]
        public decimal? ProdutoComprimento { get; set; }

        [Column("produto_peso_dimensoes_unitario")]
        [JsonProperty("produto_peso_dimensoes_unitario")]
        public bool? ProdutoPesoDimensoesUnitario { get; set; }

        [Column("valor_frete_unitario")]
        [JsonProperty("valor_frete_unitario")]
        public decimal? ValorFreteUnitario { get; set; }

        [Column("desconto_cupom_item_pedido")]
        [JsonProperty("desconto_cupom_item_pedido")]
        public decimal? DescontoCupomItemPedido { get; set; }
        #endregion

        public bool ProdutoPossuiPesoEDimensoesUnitarias()
        {
            // A null flag counts as true, so items with no stored value are treated as having
            // per-unit weight and dimensions.
            return this.ProdutoPesoDimensoesUnitario.GetValueOrDefault(true);
        }

        #region Gets
        [Ignore]
        public IPedido Pedido
        {
            get
            {
                // Unlike Produto, a failed lookup is not remembered: while _pedido stays null,
                // each read queries the database again. The setter lets callers attach an order in
                // memory without any lookup.
                var item = (_pedido ?? (_pedido = MobileBD.bd.GetItem<Pedido>(PedidoID)));
                return item;
            }
            set
            {
                _pedido = value;
            }
        }

        [Ignore]
        public List<decimal> Descontos
        {
            get
            {
                // Splits on '|', drops blank pieces and parses each one with the invariant
                // culture, so '5.5|2|' gives [5.5, 2] and an empty string gives an empty list.
                return DescontosString.Split('|').Where(d => !string.IsNullOrWhiteSpace(d)).Select(d => decimal.Parse(d, CultureInfo.InvariantCulture)).ToList();
            }
            set
            {
                // Each value is rounded by the seller-discount rule before joining. Joining
                // formats decimals with the current culture, so commas are replaced with dots to
                // keep the text readable by the invariant parse in the getter.
                var descontos = value.Select(v => CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(v));
                DescontosString = string.Join("|", descontos).Replace(',', '.');
            }
        }

        [Ignore]
        public decimal PrecoFinalReal
        {
            get
            {
                return Calculos.PrecoEmReal.Executar(PrecoFinal, CotacaoMoeda, ProdutoMoeda);
            }
        }

        [Ignore]
        public decimal ProdutoSaldoEstoqueAjustado
        {
            get
            {
                // Zero when the product cannot be loaded.
                return Produto?.SaldoEstoqueAjustado
                       ?? decimal.Zero;
            }
        }

        [Ignore]
        public decimal SaldoSemEstoque
        {
            get
            {
                // Reports only the shortfall beyond stock: quantity 10 with an adjusted balance of
                // 7 gives 3, and with a balance of 12 gives 0.
                var resultado = Quantidade - ProdutoSaldoEstoqueAjustado;
                return resultado > 0 ? resultado : 0;
            }
        }

        [Obsolete("Usar CalculadoraDeSubtotaisEntity")]
        public decimal Subtotal
        {
            get
            {
                return Core.Pedidos.Calculos.ObterTotal.DoItem(this);
            }
        }

        public decimal SubtotalSemDesconto
        {
            get
            {
                // Quantity times table price times ValorCotacao, rounded to two places by
                // ArredondarCampo. For example, 3 units at 10.00 with a rate of 5.2 give 156.00.
                // No discount is applied.
                return Core.CasasDecimais.ArredondarCampo.Executar(this.Quantidade * this.ProdutoPrecoTabela * this.ValorCotacao, 2);
            }
        }

        public decimal SubtotalSemIPIeST
        {
            get
            {
                return Core.Pedidos.Calculos.ObterTotalEmProdutos.DoItem(this);
            }
        }

        public decimal ValorCotacao
        {
            get
            {
                // A non-positive rate or a currency code of '0' falls back to 1, so prices pass
                // through unchanged. CotacaoMoeda 5.2 with ProdutoMoeda '1' returns 5.2.
                if (CotacaoMoeda <= 0 || ProdutoMoeda == "0")
                    return 1;
                return CotacaoMoeda;
            }
        }

        public Modelo.VersaoGrade VersaoGrade
        {
            get
            {
                // The checks run in order. V3 wins first; then an item without any active grade is
                // Nenhuma; only after that does UsaGradeNova decide for V2. Active grades that
                // fail UsaGradeNova also end as Nenhuma.
                if (UsaGradeV3())
                    return Modelo.VersaoGrade.GradeV3;
                else if (!PossuiGradeAtiva)
                    return Modelo.VersaoGrade.Nenhuma;
                else if (UsaGradeNova())
                    return Modelo.VersaoGrade.GradeV2;
                else
                    return Modelo.VersaoGrade.Nenhuma;
            }
        }

        /// <summary>
        /// CarregarGradesEQuantidades relies on this answer. A stored item with a blank quantity
        /// string therefore never loads grades, while a new item follows its product and answers
        /// false without one.
        /// </summary>
        public bool UsaGradeNova()
        {
            // Se o item ainda não foi inserido no banco
            if (IsNovoRegistro())
                return Produto?.UsaGradeNova() ?? false;

            // Se o item já existe verificar pela grade_quantidade_string (Para correção do bug de importação dos pedidos antigos)
            else if (!string.IsNullOrWhiteSpace(QuantidadeGradeString))
                return true;

            return false;
        }

        [Ignore]
        public List<IGrade> GradesCores
        {
            get
            {
                // When loading succeeds it fills colors, sizes and quantities together. Whichever
                // of GradesCores, GradesTamanhos or Quantidades is read first triggers the load
                // for all three.
                if (_gradesCores == null)
                {
                    CarregarGradesEQuantidades();
                }

                if (_gradesCores == null)
                {
                    return null;
                }

                // An empty list, which loading produces when no entry resolved to a color grade,
                // is reported as null so callers only need to test for null.
                if (_gradesCores.Count == 0)
                {
                    return null;
                }
                // Sorts the cached list in place on every read, so the stored order changes as
                // well as the returned one.
                _gradesCores?.Sort();
                return _gradesCores;
            }
        }

        [Ignore]
        public List<IGrade> GradesCoresAtivos
        {
            get
            {
                IEnumerable<IGrade> gradesCores = GradesCores;
                // Excluded grades are dropped, and an empty result becomes null.
                gradesCores = gradesCores?.Where(grade => !grade.Excluido).ToList();
                return gradesCores?.Any() != true
                    ? null
                    : gradesCores.ToList();
            }
        }

        [Ignore]
        public List<IGrade> GradesCoresEdicao
        {
            get
            {
                List<IGrade> gradesCores = GradesCores;
                var idsGradesAdicionadas = IdsGradesAdicionadas;

                if (gradesCores != null)
                {
                    // Keeps excluded grades that still hold a nonzero quantity, so an existing
                    // order can still show them. With grade 10 excluded and Quantidades {'10#20':
                    // 2}, grade 10 stays; at quantity 0 it is dropped.
                    gradesCores = gradesCores.Where(grade => !grade.Excluido || idsGradesAdicionadas.ContainsKey(grade.ID)).ToList();
                    gradesCores = gradesCores.Any()

                        ? gradesCores.ToList()
                        : null;
                }

                return gradesCores;
            }
        }

        [Ignore]
        public List<IGrade> GradesTamanhos
        {
            get
            {
                // Same lazy load and null-for-empty rule as GradesCores, applied to size grades.
                if (_gradesTamanhos == null)
                {
                    CarregarGradesEQuantidades();
                }

                if (_gradesTamanhos == null)
                {
                    return null;
                }

                if (_gradesTamanhos.Count == 0)
                {
                    return null;
                }
                _gradesTamanhos?.Sort();
                return _gradesTamanhos;
            }
        }

        [Ignore]
        public List<IGrade> GradesTamanhosAtivos
        {
            get
            {
                IEnumerable<IGrade> gradesTamanhos = GradesTamanhos;
                // Excluded sizes are dropped, and an empty result becomes null.
                gradesTamanhos = gradesTamanhos?.Where(grade => !grade.Excluido).ToList();
                return gradesTamanhos?.Any() != true
                    ? null
                    : gradesTamanhos.ToList();
            }
        }

        [Ignore]
        public List<IGrade> GradesTamanhosEdicao
        {
            get
            {
                List<IGrade> gradesTamanhos = GradesTamanhos;
                var idsGradesAdicionadas = IdsGradesAdicionadas;

                if (gradesTamanhos != null)
                {
                    // Same rule as GradesCoresEdicao: excluded sizes survive only while some key
                    // using their ID has a nonzero quantity.
                    gradesTamanhos = gradesTamanhos.Where(grade => !grade.Excluido || idsGradesAdicionadas.ContainsKey(grade.ID)).ToList();
                    gradesTamanhos = gradesTamanhos.Any()

                        ? gradesTamanhos.ToList()
                        : null;
                }

                return gradesTamanhos;
            }
        }

        [Ignore]
        public bool PossuiGradeCorAtiva
        {
            get
            {
                return GradesCoresAtivos?.Any() == true;
            }
        }

        [Ignore]
        public bool PossuiGradeTamanhoAtiva
        {
            get
            {
                return GradesTamanhosAtivos?.Any() == true;
            }
        }

        [Ignore]
        public bool PossuiGradeAtiva
        {
            get
            {
                // UsaGradeV3 counts even when no V2 color or size grade is active.
                return PossuiGradeCorAtiva || PossuiGradeTamanhoAtiva || UsaGradeV3();
            }
        }

        [Ignore]
        public Dictionary<int, bool> IdsGradesAdicionadas
        {
            get
            {
                // Collects every grade ID that appears in a key with a nonzero quantity. For
                // {'10#20': 2, '11#20': 0, '30': 1} the result holds 10, 20 and 30, and 11 is left
                // out. Pieces that are not integers are skipped.
                Dictionary<int, bool> idsGradesAdicionadas = new Dictionary<int, bool>();

                if (Quantidades != null)
                {
                    foreach (var chaveGrade in Quantidades.Keys)
                    {
                        if (Quantidades[chaveGrade] != decimal.Zero)
                        {
                            if (chaveGrade.Contains("#"))
                            {
                                // Contains('#') guarantees at least two pieces, so index 1 exists.
                                // Anything after a second '#' is ignored.
                                var idsGrades = chaveGrade.Split('#');
                                if (int.TryParse(idsGrades[0], out int gradeCorID))
                                {
                                    idsGradesAdicionadas[gradeCorID] = true;
                                }

                                if (int.TryParse(idsGrades[1], out int gradeTamanhoID))
                                {
                                    idsGradesAdicionadas[gradeTamanhoID] = true;
                                }
                            }
                            else if (int.TryParse(chaveGrade, out int gradeID))
                            {
                                idsGradesAdicionadas[gradeID] = true;
                            }
                        }
                    }
                }

                return idsGradesAdicionadas;
            }
        }

        [Ignore]
        public bool PossuiGradeTamanhoEdicao
        {
            get
            {
                // Built on the Edicao lists, so excluded grades that still carry quantities count
                // as present.
                return GradesTamanhosEdicao != null;
            }
        }

        [Ignore]
        public bool PossuiGradeCorEdicao
        {
            get
            {
                return GradesCoresEdicao != null;
            }
        }

        [Ignore]
        public bool PossuiGradeTamanhoCor
        {
            get
            {
                return PossuiGradeTamanhoAtiva && PossuiGradeCorAtiva;
            }
        }

        [Ignore]
        public bool PossuiGradeTamanhoCorEdicao
        {
            get
            {
                return PossuiGradeTamanhoEdicao && PossuiGradeCorEdicao;
            }
        }

        [Ignore]
        public string ProdutoObservacao
        {
            get
            {
                // Empty string when the product is missing.
                return Produto?.Observacao ?? string.Empty;
            }
        }

        [Ignore]
        public Dictionary<string, decimal> Quantidades
        {
            get
            {
                // Reading this triggers the grade load. The result stays null when UsaGradeNova is
                // false, or when the string is empty and there is no product.
                if (_quantidade == null)
                {
                    CarregarGradesEQuantidades();
                }

                return _quantidade;
            }
            set
            {
                // Keeps a reference to the caller's dictionary and immediately rewrites
                // QuantidadeGradeString and Quantidade from it. Later edits to that dictionary
                // reach the string only after another call to AtualizarStringGradesEQuantidade.
                _quantidade = value;
                AtualizarStringGradesEQuantidade();
            }
        }
        #endregion

        #region Funções
        [Obsolete("Utilizar PesoBrutoTotalDoProduto")]
        public decimal? CalcularPesoBrutoTotal(decimal quantidade, decimal? pesoBruto)
        {
            // A null weight yields null rather than zero. A weight of 1.5 per unit times 4 gives
            // 6.0.
            if (!pesoBruto.HasValue)
                return null;
            else
                return pesoBruto.Value * quantidade;
        }

        private void CarregarGradesEQuantidades()
        {
            // Without V2 grades nothing is set, so the fields stay null and every later read of
            // the grade properties runs this check again.
            if (!UsaGradeNova())
            {
                return;
            }

            // An empty string means no quantities have been recorded yet, so a zeroed grid is
            // built from the product instead.
            if (string.IsNullOrEmpty(QuantidadeGradeString))
            {
                GerarGradesZeradas();
                return;
            }

            _gradesCores = new List<IGrade>();
            _gradesTamanhos = new List<IGrade>();
            // Built in a local that shadows the field and assigned at the end, so the field is
            // replaced only after the whole string has been read.
            var _quantidade = new Dictionary<string, decimal>();
            // Each segment has the form 'ids:quantity', for example '10#20:2'. The trailing
            // separator written by AtualizarStringGradesEQuantidade yields an empty segment, which
            // is skipped.
            foreach (var gradeQuantidadeString in QuantidadeGradeString.Split('|'))
            {
                if (gradeQuantidadeString == string.Empty)
                    continue;

                var gradeQuantidade = gradeQuantidadeString.Split(':');

                // The quantity is parsed with the current culture, the same culture the writer
                // uses for fractional values. Entries whose quantity fails to parse are dropped.
                if (decimal.TryParse(gradeQuantidade[1], out decimal quantidadeDaGrade))
                {
                    var idGrades = gradeQuantidade[0];
                    GradesKey chaveGrades;
                    // A '#' pairs a color ID with a size ID. Both IDs must parse and both grades
                    // must exist in the database, or the entry is skipped.
                    if (idGrades.Contains("#"))
                    {
                        var ids = idGrades.Split('#');
                        if (!int.TryParse(ids[0], out int idCor) || !int.TryParse(ids[1], out int idTamanho))
                        {
                            continue;
                        }

                        var gradeCor = MobileBD.bd.GetItem<Grade>(idCor);
                        if (gradeCor == null)
                        {
                            continue;
                        }

                        var gradeTamanho = MobileBD.bd.GetItem<Grade>(idTamanho);
                        if (gradeTamanho == null)
                        {
                            continue;
                        }

                        // Contains keeps each grade once in its list even when it appears in
                        // several pairs.
                        if (!_gradesCores.Contains(gradeCor))
                        {
                            _gradesCores.Add(gradeCor);
                        }

                        if (!_gradesTamanhos.Contains(gradeTamanho))
                        {
                            _gradesTamanhos.Add(gradeTamanho);
                        }

                        chaveGrades = new GradesKey(gradeCor, gradeTamanho);
                    }
                    else
                    {
                        if (!int.TryParse(idGrades, out int idGrade))
                        {
                            continue;
                        }

                        var grade = MobileBD.bd.GetItem<Grade>(idGrade);
                        if (grade == null)
                        {
                            continue;
                        }

                        // A single ID is placed by its own Tipo: color grades go to the color
                        // list, and any other type goes to the size list.
                        if (grade.Tipo == TipoGrade.Cor)
                        {
                            if (!_gradesCores.Contains(grade))
                            {
                                _gradesCores.Add(grade);
                            }

                            chaveGrades = new GradesKey(grade, null);
                        }
                        else
                        {
                            if (!_gradesTamanhos.Contains(grade))
                            {
                                _gradesTamanhos.Add(grade);
                            }

                            chaveGrades = new GradesKey(null, grade);
                        }
                    }

                    // The key is rebuilt from the loaded grades rather than copied from the text,
                    // and a repeated key keeps the last quantity. Quantidade and
                    // QuantidadeGradeString are not rewritten here.
                    _quantidade[chaveGrades.ToString()] = quantidadeDaGrade;
                }
            }
            this._quantidade = _quantidade;
        }

        private void GerarGradesZeradas()
        {
            // Without a product nothing is set, and the grade fields remain null.
            if (Produto == null)
            {
                return;
            }
            _gradesCores = Produto.GradesCoresAtivos;
            _gradesTamanhos = Produto.GradesTamanhosAtivos;
            var _quantidade = new Dictionary<string, decimal>();
            // With both colors and sizes present, every pair gets a zero entry, so 2 colors and 3
            // sizes give 6 keys.
            if (_gradesCores != null && _gradesCores.Count > 0 && _gradesTamanhos != null && _gradesTamanhos.Count > 0)
            {
                foreach (var corGrade in _gradesCores)
                {
                    foreach (var tamanhoGrade in _gradesTamanhos)
                    {
                        _quantidade[new GradesKey(corGrade, tamanhoGrade).ToString()] = 0;
                    }
                }
            }
            else
            {
                // Otherwise only one list is used: the color list when it is not null, and the
                // size list otherwise.
                var grades = _gradesCores ?? _gradesTamanhos;
                if (grades == null)
                {
                    return;
                }
                foreach (var grade in grades)
                {
                    GradesKey chaveGradeCorTamanho;
                    if (grade.Tipo == TipoGrade.Cor)
                    {
                        chaveGradeCorTamanho = new GradesKey(grade, null);
                    }
                    else
                    {
                        chaveGradeCorTamanho = new GradesKey(null, grade);
                    }

                    _quantidade[chaveGradeCorTamanho.ToString()] = 0;
                }
            }
            this._quantidade = _quantidade;
            // Writes the zeroed grid back, which sets Quantidade to 0 and fills
            // QuantidadeGradeString. The next load then parses that string instead of regenerating
            // the grid.
            AtualizarStringGradesEQuantidade();
        }

        /// <summary>
        /// Sums all quantities into Quantidade and writes each entry as 'key:value|'. For example,
        /// {'10#20': 2.0, '11#20': 3} becomes '10#20:2|11#20:3|' with Quantidade 5. When
        /// _quantidade is null, neither property is touched.
        /// </summary>
        public void AtualizarStringGradesEQuantidade()
        {
            var quantidadeGradesString = string.Empty;
            decimal quantidade = 0;
            CultureInfo provider = new CultureInfo("pt-BR");
            if (_quantidade != null)
            {
                for (int i = 0; i < _quantidade.Keys.Count; i++)
                {
                    string chave = _quantidade.Keys.ElementAt(i);
                    decimal valor = _quantidade[chave];

                    // A value whose pt-BR 'G' text parses as an integer, such as 2.0 written as
                    // '2,0', is emitted as 2, dropping the trailing zeros of the decimal scale.
                    // Other values, such as 2.5, are written with the current culture.
                    var eInt = int.TryParse(valor.ToString("G", provider), NumberStyles.Any, provider, out int valorInt);

                    quantidade = quantidade + valor;
                    quantidadeGradesString += chave + ":" + (eInt ? (decimal)valorInt : valor) + "|";
                }

                Quantidade = quantidade;
                QuantidadeGradeString = quantidadeGradesString;
            }
        }

        /// <summary>
        /// Copies the stored columns and the cached private state into a new item. The grade lists,
        /// quantity dictionary, product and order are shared by reference, so changes to those
        /// objects through one item show in the other. _jaConsultouProdutoNobanco is not copied, so
        /// a clone whose product is null looks it up again.
        /// </summary>
        public IItemPedido Clone()
        {
            // QuantidadeGradeString and _quantidade are assigned directly, bypassing the
            // Quantidades setter, so the string is copied as is rather than regenerated. Reading
            // ProdutoNcmId here may load the product through its fallback.
            return new ItemPedido()
            {
                ID = ID,
                UltimaAlteracao = UltimaAlteracao,
                CadastradoOffline = CadastradoOffline,
                AlteradoOffline = AlteradoOffline,
                CamposAlterados = CamposAlterados,
                // Attr
                Ordem = Ordem,
                Quantidade = Quantidade,
                GradeString = GradeString,
                ConfiguracaoICMSSTID = ConfiguracaoICMSSTID,
                DescontosString = DescontosString,
                PrecoFinal = PrecoFinal,
                PrecoMinimo = PrecoMinimo,
                CotacaoMoeda = CotacaoMoeda,
                InformacoesAdicionais = InformacoesAdicionais,
                Excluido = Excluido,
                ProdutoCodigo = ProdutoCodigo,
                ProdutoNome = ProdutoNome,
                ProdutoPrecoTabela = ProdutoPrecoTabela,
                ProdutoComissao = ProdutoComissao,
                ProdutoUnidade = ProdutoUnidade,
                ProdutoIPI = ProdutoIPI,
                ST = ST,
                ProdutoPesoBruto = ProdutoPesoBruto,
                ProdutoTipoIPI = ProdutoTipoIPI,
                ProdutoMoeda = ProdutoMoeda,
                QuantidadeGradeString = QuantidadeGradeString,

                PedidoID = PedidoID,
                ProdutoID = ProdutoID,
                TabelaPrecoID = TabelaPrecoID,
                EmpresaID = EmpresaID,
                // Var
                _gradesCores = _gradesCores,
                _gradesTamanhos = _gradesTamanhos,
                _produto = _produto,
                _quantidade = _quantidade,
                _pedido = _pedido,

                RegrasItemPedidoPromocaoJson = RegrasItemPedidoPromocaoJson,
                RegrasItemPedidoPoliticaJson = RegrasItemPedidoPoliticaJson,
                RegrasItemPedidoPromocaoQueVemDuranteASincronizacao = RegrasItemPedidoPromocaoQueVemDuranteASincronizacao,
                RegrasItemPedidoPoliticaQueVemDuranteASincronizacao = RegrasItemPedidoPoliticaQueVemDuranteASincronizacao,

                ProdutoNcmId = ProdutoNcmId,
                ProdutoMultiplo = ProdutoMultiplo,
                ProdutoAltura = ProdutoAltura,
                ProdutoLargura = ProdutoLargura,
                ProdutoComprimento = ProdutoComprimento,
                ProdutoPesoDimensoesUnitario = ProdutoPesoDimensoesUnitario,
                ValorFreteUnitario = ValorFreteUnitario,
                TotalSaldoFlex = TotalSaldoFlex,
                ProdutoGradeSnapshotID = ProdutoGradeSnapshotID,
                GrupoGrades = GrupoGrades,
                ProdutoAgregadorId = ProdutoAgregadorId,
                ProdutoPrecoTabelaPadrao = ProdutoPrecoTabelaPadrao,
                DescontoCupomItemPedido = DescontoCupomItemPedido,
                ProdutoAgregadorNome = ProdutoAgregadorNome,
                ProdutoAgregadorCodigo = ProdutoAgregadorCodigo,
                ProdutoAgregadorImagemPrincipal = ProdutoAgregadorImagemPrincipal,
                ProdutoNomeGrade = ProdutoNomeGrade,
                ProdutoTipo = ProdutoTipo,
                ProdutoImagemPrincipal = ProdutoImagemPrincipal,
                ProdutoPrecosEspecificos = ProdutoPrecosEspecificos,
            };
        }
        #endregion
    }
}
