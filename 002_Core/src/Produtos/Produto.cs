/*
 * Maps a product to the SQLite table representadas_produto and to its JSON sync form, and holds
 * the product rules built on those columns. Stock shown to the seller is the stored balance minus
 * locally recorded movements, fetched once per instance. Variant grades come from the
 * pipe-separated ids in GradesString, loaded once into separate colour and size lists that the
 * grade properties filter and sort. Saving first normalises the unit-dimension flag and fills the
 * searchable text columns, then hands off to the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Produtos.Grades;
using Core.Produtos.UseCases;
using Core.Representadas;
using Core.Sincronizacao;
using Core.TabelasDePreco;
using Newtonsoft.Json;
using SQLite;
using Core.Impostos.NCMs;
using Core.Categorias;
using Core.Clientes;
using Core.Estoque;
using Core.Produtos.Grades.V3;

namespace Core.Produtos
{
    /// <summary>
    /// With opt-in serialisation only members marked JsonProperty reach JSON, so the searchable
    /// columns, ArquivoId and ImagemUrl stay local.
    /// </summary>
    [SQLite.Table("representadas_produto")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Produto : ModelBase, IProduto
    {

        /// <summary>
        /// These static locks are shared by every Produto instance, and each grade property takes
        /// its own one.
        /// </summary>
        private static readonly object _lockGradeCores = new object();
        private static readonly object _lockGradeTamanhos = new object();
        /// <summary>
        /// Set once CarregarGrades has run and never cleared here, so a later change to
        /// GradesString is not reloaded on the same instance.
        /// </summary>
        private bool _carregarGradesLoaded;

        [Ignore]
        public IEnumerable<IRegra> RegrasAplicadas { get; set; } = new HashSet<IRegra>(); 

        /// <summary>
        /// Starts text columns as empty strings rather than null and marks new products active.
        /// </summary>
        public Produto()
        {
            Codigo = string.Empty;
            Nome = string.Empty;
            Unidade = string.Empty;
            TipoIPI = string.Empty;
            Moeda = string.Empty;
            GradesString = string.Empty;
            Ativo = true;
        }

        /* Campos de sincronizacao central */
        [Column("codigo")]
        [Collation("NOCASE")]
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        /// <summary>
        /// Filled by PopularCamposPesquisaveisUseCase whenever the product is saved, not sent in
        /// JSON.
        /// </summary>
        [Column("codigo_pesquisavel")]
        [Collation("NOCASE")]
        public string CodigoPesquisavel { get; set; }

        [Column("nome")]
        [Collation("NOCASE")]
        [JsonProperty("nome")]
        public string Nome { get; set;}

        [Column("nome_pesquisavel")]
        [Collation("NOCASE")]
        public string NomePesquisavel { get; set;}

        [Column("comissao")]
        [JsonProperty("comissao")]
        public decimal? Comissao { get; set; }

        [Column("unidade")]
        [JsonProperty("unidade")]
        public string Unidade { get; set;}

        [Column("preco_tabela")]
        [JsonProperty("preco_tabela")]
        public decimal PrecoTabela { get; set;}

        [Column("preco_minimo")]
        [JsonProperty("preco_minimo")]
        public decimal? PrecoMinimo { get; set; }
        [Column("ipi")]
        [JsonProperty("ipi")]
        public decimal? IPI { get; set; }
        [Column("st")]
        [JsonProperty("st")]
        public decimal? ST { get; set; }
        [Column("tipo_ipi")]
        [JsonProperty("tipo_ipi")]
        public string TipoIPI { get; set;}

        [Column("moeda")]
        [JsonProperty("moeda")]
        public string Moeda { get; set;}

        [Column("qtde_imagens")]
        [JsonProperty("qtde_imagens")]
        public int QuantidadeImagens { get; set;}

        [Column("grades")]
        [JsonProperty("grades")]
        public string GradesString { get; set; }

        [Column("peso_bruto")]
        [JsonProperty("peso_bruto")]
        public decimal? PesoBruto { get; set; }

        /// <summary>
        /// The raw balance; SaldoEstoqueAjustado subtracts local movements from it.
        /// </summary>
        [Column("saldo_estoque")]
        [JsonProperty("saldo_estoque")]
        [NaoEnviarSincronizacao]
        public decimal? SaldoEstoque { get; set;}

        [Column("observacoes")]
        [JsonProperty("observacoes")]
        public string Observacao { get; set;}

        [Column("observacoes_pesquisavel")]
        [Collation("NOCASE")]
        public string ObservacaoPesquisavel { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("categoria_id")]
        [JsonProperty("categoria_id")]
        [ReferenciaModel(typeof(Categoria))]
        public int? CategoriaID { get; set; }

        [Column("ativo")]
        [JsonProperty("ativo")]
        public bool Ativo { get; set; }
        
        [Column("ncm_id")]
        [JsonProperty("ncm_id")]
        [ReferenciaModel(typeof(NCM))]
        public int? NCMID { get; set; }

        [Column("multiplo")]
        [JsonProperty("multiplo")]
        public decimal? Multiplo { get; set; }

        [Column("altura")]
        [JsonProperty("altura")]
        public decimal? Altura { get; set; }
        
        [Column("largura")]
        [JsonProperty("largura")]
        public decimal? Largura { get; set; }

        [Column("comprimento")]
        [JsonProperty("comprimento")]
        public decimal? Comprimento { get; set; }

        [Column("peso_dimensoes_unitario")]
        [JsonProperty("peso_dimensoes_unitario")]
        public bool? PesoDimensoesUnitario { get; set; }

        /// <summary>
        /// A missing flag counts as true, meaning weight and dimensions are per unit.
        /// </summary>
        public bool PossuiPesoEDimensoesUnitarias()
        {
            return PesoDimensoesUnitario ?? true;
        }

        /* Campos de controle local */
        [Ignore]
        public DateTime DataDaUltimaCompra { get; set; }

        [Ignore]
        public decimal QuantidadeDaUltimaCompra { get; set; }

        [Ignore]
        public IPolitica HeaderDoCatalogo { get; set; }

        [Ignore]
        public decimal PercentualDeDescontosDasPromocoes { get; set; }

        /// <summary>
        /// Null means the movement total has not been queried yet; once read it is reused for the
        /// life of the instance.
        /// </summary>
        private decimal? _ajusteSaldo;

        public decimal SaldoEstoqueAjustado
        {
            get
            {
                // Example: SaldoEstoque 10 and movements 3 give 7; a null SaldoEstoque counts as
                // 0, so the same movements give -3.
                _ajusteSaldo = _ajusteSaldo ?? MovimentacaoEstoqueGatewaySQLiteFactory.Make().ObterSaldoEmEstoqueDoProduto(ID);
                return (SaldoEstoque ?? 0) - _ajusteSaldo.GetValueOrDefault();
            }
        }

        [Column("ArquivoId")]
        public int? ArquivoId { get; set; }

        [Column("ImagemUrl")]
        public string ImagemUrl { get; set; }

        /// <summary>
        /// A null stored type reads as "S".
        /// </summary>
        [Column("tipo")]
        [JsonProperty("tipo")]
        public string Tipo { get => _tipo ?? "S"; set => _tipo = value; }

        [Column("produto_agregador_id")]
        [JsonProperty("produto_agregador_id")]
        public int? ProdutoAgregadorId { get; set; }

        [Column("produto_grade_snapshot_id")]
        [JsonProperty("produto_grade_snapshot_id")]
        [ReferenciaModel(typeof(ProdutoGradeSnapshot))]
        public int? ProdutoGradeSnapshotID { get; set; }

        [Column("nome_grade")]
        [JsonProperty("nome_grade")]
        public string NomeGrade { get; set; }
        [Column("precos_especificos")]
        [JsonProperty("precos_especificos")]
        public bool PrecosEspecificos { get; set; }

        /// <summary>
        /// V3 is tested first, so a product of type "A" or "G" reports GradeV3 even when
        /// GradesString is also filled.
        /// </summary>
        public VersaoGrade VersaoGrade
        {
            get
            {
                if (UsaGradeV3()) return VersaoGrade.GradeV3;
                if (UsaGradeNova()) return VersaoGrade.GradeV2;
                return VersaoGrade.Nenhuma;
            }
        }

        /// <summary>
        /// Only types "A" and "G" use V3 grades; "S" and anything else do not.
        /// </summary>
        public bool UsaGradeV3() { return Tipo switch { "A" => true, "G" => true, _ => false }; }

        public string TextoBotaoGrade
        {
            get
            {
                // Both grade versions show the same button label; products without grades get an
                // empty label.
                switch (VersaoGrade)
                {
                    case VersaoGrade.GradeV3:
                    case VersaoGrade.GradeV2:
                        return "Ver opções";
                    default:
                    case VersaoGrade.Nenhuma:
                        return string.Empty;
                }
            }
        }

        [Ignore]
        public string ExtensaoImagem
        {
            get
            {

                // Takes the last four characters, so "foto.png" gives ".png" while "foto.jpeg"
                // gives "jpeg".
                if (string.IsNullOrEmpty(ImagemUrl))
                    return string.Empty;
                return ImagemUrl.Substring(ImagemUrl.Length - 4, 4);
            }

        }
        
        public bool SaldoDisponivel(decimal quantidadeVender)
        {
            // Reading SaldoEstoqueAjustado here triggers the one-time movement query on first use.
            return quantidadeVender <= SaldoEstoqueAjustado;
        }

        public void Salvar(IEnumerable<ProdutoTabelaPreco> produtosTabelasPrecos)
        {
            // A product not yet stored starts with these defaults, which overwrite any values set
            // on it before this call.
            if (ID == 0)
            {
                Comissao = null;
                TipoIPI = "P";
                Moeda = "0";
                QuantidadeImagens = 0;
                SaldoEstoque = null;
            }

            // The product is saved before the price rows so the ID copied into each row is the one
            // current after saving.
            Salvar();

            foreach (var produtoTabelaPreco in produtosTabelasPrecos)
            {
                produtoTabelaPreco.ProdutoID = ID;
                produtoTabelaPreco.Salvar();
            }
        }

        public override void Salvar()
        {
            // Writes the defaulted value back, so a product saved here never keeps a null flag.
            PesoDimensoesUnitario = PossuiPesoEDimensoesUnitarias();
            // Searchable columns must be filled before the base save or the row would be stored
            // with stale search text.
            PopularCamposPesquisaveisUseCase.Executar(this);
            base.Salvar();
        }

        public override void OnAntesSalvarItemQueVeioDaSincronizacao()
        {
            // Synced items also get their searchable columns refreshed, but their dimension flag
            // is left as received.
            PopularCamposPesquisaveisUseCase.Executar(this);
            base.OnAntesSalvarItemQueVeioDaSincronizacao();
        }

        public override string ToString()
        {
            // Example: name "Caneta" with code "123" gives "Caneta - 123"; a blank code gives just
            // the name.
            var produto = Nome;

            if (!string.IsNullOrWhiteSpace(Codigo))
                produto += " - " + Codigo;

            return produto;
        }

        public bool UsaGradeNova()
        {
            // Any non-blank id list marks the product as using V2 grades.
            return !string.IsNullOrWhiteSpace(GradesString);
        }

        [Ignore]
        public List<IGrade> GradesCores
        {

            get
            {
                // Returns null when there is no id list; an empty loaded list is turned into null,
                // so callers see null instead of an empty list, and the cached list is sorted in
                // place on each read.
                lock (_lockGradeCores)
                {
                    if (!UsaGradeNova())
                        return null;

                    CarregarGrades();

                    if (_gradesCores?.Count == 0)
                        _gradesCores = null;

                    _gradesCores?.Sort();

                    return _gradesCores;
                }
            }
        }
        
        /// <summary>
        /// Builds a new list on each read, leaving out grades marked Excluido; null when
        /// GradesCores is null.
        /// </summary>
        [Ignore]
        public List<IGrade> GradesCoresAtivos => GradesCores?.Where(grade => !grade.Excluido).ToList();

        private List<IGrade> _gradesCores;
        private List<IGrade> _gradesTamanhos;
        private string _tipo;


        [Ignore]
        public List<IGrade> GradesTamanhos
        {
            get
            {
                lock (_lockGradeTamanhos)
                {
                    if (!UsaGradeNova())
                        return null;

                    CarregarGrades();

                    // Same rule as the colour list: empty becomes null so callers need only a null
                    // check.
                    if (_gradesTamanhos?.Count == 0)
                        _gradesTamanhos = null;

                    _gradesTamanhos?.Sort();

                    return _gradesTamanhos;
                }
            }
        }

        [Ignore]
        public List<IGrade> GradesTamanhosAtivos
            => GradesTamanhos?.Where(grade => !grade.Excluido).ToList();

        [Ignore]
        public bool PossuiGradeCorAtiva
        {
            get
            {
                // True only when at least one colour grade is not excluded.
                if (GradesCoresAtivos != null && GradesCoresAtivos.Any())
                    return true;
                return false;
            }
        }

        [Ignore]
        public bool PossuiGradeTamanhoAtiva
        {
            get
            {
                // True only when at least one size grade is not excluded.
                if (GradesTamanhosAtivos != null && GradesTamanhosAtivos.Any())
                    return true;
                return false;
            }
        }

        [Ignore]
        public bool PossuiGradeAtiva
        {
            get
            {

                // V3 products count as having an active grade whatever the V2 lists contain.
                if (!PossuiGradeCorAtiva &&
                    !PossuiGradeTamanhoAtiva &&
                    !UsaGradeV3())
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Splits GradesString on '|', e.g. "12|x|40" looks up ids 12 and 40 and skips "x"; ids
        /// with no stored Grade are skipped, Cor grades go to the colour list and every other type
        /// to the size list.
        /// </summary>
        private void CarregarGrades()
        {

            if (_carregarGradesLoaded)
                return;

            // The flag is set before loading, so the lookups run only once per instance.
            _carregarGradesLoaded = true;

            var gradesCores = new List<IGrade>();
            var gradesTamanhos = new List<IGrade>();

            var ids = (GradesString ?? string.Empty).Split('|');

            foreach (var idString in ids)
            {
                if (!int.TryParse(idString, out int id))
                    continue;

                var grade = MobileBD.bd.GetItem<Grade>(id);

                if (grade != null)
                {
                    if (grade.Tipo == TipoGrade.Cor)
                        gradesCores.Add(grade);
                    else
                        gradesTamanhos.Add(grade);
                }
            }

            // Both caches are assigned together at the end, so each holds a complete list once
            // loading finishes.
            _gradesCores = gradesCores;
            _gradesTamanhos = gradesTamanhos;
        }
    }
}
