/*
 * Models one order line as an immutable record that works out its table and net prices, IPI and ST
 * taxes, flex balance, gross weight, profitability grade and display strings from a product, a
 * price table, a quantity and three discount lists. Inputs sit in readonly fields set by the
 * constructor or by init accessors. Each derived value is computed on first read and cached in a
 * nullable or string field. The hand-written copy constructor that 'with' uses leaves those caches
 * empty, so every changed copy recalculates. The Alterar, Substituir and Adicionar methods leave
 * the inputs of the current instance as they are and return a 'with' copy, or the same instance
 * when nothing applies. Values flow from the table price to the net price, then to the price in
 * reais, the IPI and ST bases and the subtotal, and numeric rounding goes through Arredondar.
 */
using Core.CasasDecimais;
using Core.Infraestrutura;
using Core.Pedidos.Calculos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais;
using DescontoDePolitica = Core.PoliticasComerciais.DescontoDePolitica;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Modelo.ItemPedido
{
    /// <summary>
    /// Modelo que lida com a manutenção do item do pedido.
    /// </summary>
    public record ModeloItemPedido
    {

        #region Campos usados pros cálculos e identidade do recurd

        /// <summary>
        /// Zero means the line has not been stored in the order yet, which is what
        /// ExisteNoModeloPedido reports.
        /// </summary>
        private readonly int id;

        private readonly int pedidoId;

        private readonly ModeloProduto produto;

        private readonly ModeloTabelaPreco tabelaPreco;

        /// <summary>
        /// Raw exchange rate as received. It is read through CotacaoMoeda, which turns zero or
        /// negative values into 1.
        /// </summary>
        private readonly decimal cotacaoMoeda;

        private readonly Quantidade quantidade;

        /// <summary>
        /// Signed seller percentages. The Substituir methods treat entries above zero as discounts
        /// and entries below zero as surcharges, and the formatted text prints surcharges with a
        /// plus sign and their absolute value.
        /// </summary>
        private readonly decimal[] descontosVendedor;

        private readonly Desconto[] descontosDePromocao;

        private readonly Desconto[] descontosDePolitica;

        /// <summary>
        /// Filled from the constructor parameter grupoGradeIds. It is only exposed through
        /// SugestaoDeDescontos and does not enter any calculation in this record.
        /// </summary>
        private readonly Desconto[] sugestaoDeDescontos;

        private readonly string moeda;

        /// <summary>
        /// Raw manual price. Calculations read it through PrecoFinal, which hides it whenever any
        /// discount list has entries or it equals the table price.
        /// </summary>
        private readonly decimal? precoFinal;

        private readonly decimal ipi;

        private readonly string tipoIpi;

        /// <summary>
        /// Per-unit freight. It is added to both ST bases and to the value on which the ICMS credit
        /// is taken.
        /// </summary>
        private readonly decimal valorFreteUnitario;

        /// <summary>
        /// In this record it only changes the label of the formatted gross weight.
        /// </summary>
        private readonly bool possuiSaldoFlex;

        private readonly string informacoesAdicionais;

        private readonly int? ordem;

        private readonly decimal? precoMinimo;

        /// <summary>
        /// Selects which decimal-place configuration ObterConfiguracoesDoCampo returns, so it
        /// changes every rounding step and the flex balance display.
        /// </summary>
        private readonly bool temAcessoAoBetaDeCasasDecimais;

        /// <summary>
        /// When false, ConfiguracaoIcmsSt reads as null even if a configuration was supplied, and
        /// AliquotaST falls back to the product's own ST rate.
        /// </summary>
        private readonly bool temAcessoAoRecursoConfiguracaoST;

        private readonly decimal? aliquotaProdutoST;

        private readonly int? produtoGradeSnapshotID;

        /// <summary>
        /// Stored grid group. For GradeV3 products GrupoGrade replaces a blank value with a
        /// generated identifier.
        /// </summary>
        private readonly string grupoGrade;

        private readonly ModeloConfiguracaoRentabilidade configuracaoRentabilidade;

        private readonly string produtoAgregadorCodigo;

        private readonly string produtoAgregadorNome;

        private readonly IConfiguracaoIcmsSt configuracaoIcmsSt;

        private readonly string clienteSuframa;

        private readonly int? categoriaId;

        /// <summary>
        /// When set, it replaces the table-price calculation entirely and is returned without
        /// rounding. AlterarTabelaPreco clears it so that a new table takes effect.
        /// </summary>
        private readonly decimal? produtoPrecoTabelaOriginal;

        #endregion

        #region Campos apenas pros cálculos

        /// <summary>
        /// Lazy caches for derived values, where null means not computed yet. Getters fill them on
        /// first read. They are never reset inside an instance, so each 'with' copy starts from
        /// null through the copy constructor and recomputes from its own inputs.
        /// </summary>
        private string _grupoGradeString;

        private decimal? _produtoPrecoTabela;

        private decimal? _ipiArredondado;

        private decimal? _precoMinimoArredondado;

        private decimal? _saldoFlex;

        private decimal? _quantidadeCalculada;

        private IEnumerable<decimal> _apenasDescontosDoVendedor;

        private IEnumerable<decimal> _apenasAcrescimosDoVendedor;

        private decimal? _precoLiquidoCalculado;

        private bool? _tevePrecoAlteradoManualmente;

        private decimal? _subtotal;

        private decimal? _pesoBrutoTotal;

        private decimal? _aliquotaST;

        private decimal? _totalEmProdutos;

        private RentabilidadeEnum? _rentabilidade;

        private decimal? _precoLiquidoEmReais;

        private decimal? _valorUnitarioDeIpi;

        private decimal? _baseCalculoSt;

        private decimal? _precoDeTabelaEmReais;

        private decimal? _baseCalculoIcmsDestinoMva;

        private decimal? _st;

        private decimal? _valorTotalDeIpi;

        private decimal? _valorUnitarioStCalculado;

        private decimal? _valorTotalDeSt;

        #endregion

        #region Campos pra exibição formatada

        /// <summary>
        /// Caches for display strings, filled with ??= on first read. The copy constructor does not
        /// assign them, so copies start without them and format again.
        /// </summary>
        private string _quantidadeFormatada;

        private string _pesoBrutoTotalFormatado;

        private string _cotacaoMoedaFormatado;

        private string _precoLiquidoFormatado;

        private string _precoLiquidoFormatadoComMoeda;

        private string _precoMedioPorQuiloFormatadoComMoeda;

        private string _subtotalItemPedidoComMoeda;

        private string _produtoPesoBrutoFormatado;

        private string _aliquotaSTFormatado;

        private string _saldoFlexFormatado;

        private string _ipiFormatado;

        private string _produtoDescricao;

        private string _quantidadeComDescricao;

        private string _estoqueFormatado;

        private string _produtoPrecoTabelaComMoeda;

        #endregion

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="pedidoId">Pedido id.</param>
        /// <param name="produto">Produto.</param>
        /// <param name="tabelaPreco">Tabela preco.</param>
        /// <param name="cotacaoMoeda">Cotacao moeda.</param>
        /// <param name="quantidade">Quantidade.</param>
        /// <param name="descontosEAcrescimosDoVendedor">Desconto vendedor.</param>
        /// <param name="descontosDePromocao">Desconto promocao.</param>
        /// <param name="descontosDePolitica">Desconto politica.</param>
        /// <param name="grupoGradeIds">Sugestao desconto.</param>
        /// <param name="moeda">Moeda.</param>
        /// <param name="precoLiquidoCalculado">Preco final.</param>
        /// <param name="ipi">Ipi.</param>
        /// <param name="tipoIpi">Tipo ipi.</param>
        /// <param name="valorFreteUnitario">Valor frete unitario.</param>
        /// <param name="temAcessoAoRecursoDeSaldoFlex">Possui saldo flex.</param>
        /// <param name="informacoesAdicionais">Informacoes adicionais.</param>
        /// <param name="ordem">Ordem.</param>
        /// <param name="precoMinimo">Preco minimo.</param>
        /// <param name="temAcessoAoBetaDeCasasDecimais">Acesso beta casas decimais.</param>
        /// <param name="temAcessoAoRecursoDeConfiguracaoST">Acesso st.</param>
        /// <param name="aliquotaST">Aliquota st.</param>
        public ModeloItemPedido(
            int id,
            int pedidoId,
            ModeloProduto produto,
            ModeloTabelaPreco tabelaPreco,
            decimal cotacaoMoeda,
            Quantidade quantidade,
            decimal[] descontosEAcrescimosDoVendedor,
            Desconto[] descontosDePromocao,
            Desconto[] descontosDePolitica,
            Desconto[] grupoGradeIds,
            string moeda,
            decimal? precoLiquidoCalculado,
            decimal ipi,
            string tipoIpi,
            decimal valorFreteUnitario,
            bool temAcessoAoRecursoDeSaldoFlex,
            string informacoesAdicionais,
            int? ordem,
            decimal? precoMinimo,
            bool temAcessoAoBetaDeCasasDecimais,
            bool temAcessoAoRecursoDeConfiguracaoST,
            decimal? aliquotaST,
            int? produtoGradeSnapshotId,
            string grupoGrade,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            string codigoDoProdutoAgregador,
            string nomeDoProdutoAgregador,
            IConfiguracaoIcmsSt configuracaoIcmsSt = null,
            string clienteSuframa = null,
            int? categoriaId = null,
            decimal? precoProdutoTabela = null)
        {
            // Stores every argument as given, with no validation and no calculation. Note the
            // mappings that differ by name: grupoGradeIds goes to sugestaoDeDescontos,
            // precoLiquidoCalculado to precoFinal, and temAcessoAoRecursoDeSaldoFlex to
            // possuiSaldoFlex.
            this.id = id;
            this.pedidoId = pedidoId;
            this.produto = produto;
            this.tabelaPreco = tabelaPreco;
            this.cotacaoMoeda = cotacaoMoeda;
            this.quantidade = quantidade;
            this.descontosVendedor = descontosEAcrescimosDoVendedor;
            this.descontosDePromocao = descontosDePromocao;
            this.descontosDePolitica = descontosDePolitica;
            this.sugestaoDeDescontos = grupoGradeIds;
            this.moeda = moeda;
            this.precoFinal = precoLiquidoCalculado;
            this.ipi = ipi;
            this.tipoIpi = tipoIpi;
            this.valorFreteUnitario = valorFreteUnitario;
            this.possuiSaldoFlex = temAcessoAoRecursoDeSaldoFlex;
            this.informacoesAdicionais = informacoesAdicionais;
            this.ordem = ordem;
            this.precoMinimo = precoMinimo;
            this.temAcessoAoBetaDeCasasDecimais = temAcessoAoBetaDeCasasDecimais;
            this.temAcessoAoRecursoConfiguracaoST = temAcessoAoRecursoDeConfiguracaoST;
            this.aliquotaProdutoST = aliquotaST;
            this.produtoGradeSnapshotID = produtoGradeSnapshotId;
            this.grupoGrade = grupoGrade;
            this.configuracaoRentabilidade = configuracaoRentabilidade;
            this.produtoAgregadorCodigo = codigoDoProdutoAgregador;
            this.produtoAgregadorNome = nomeDoProdutoAgregador;
            this.configuracaoIcmsSt = configuracaoIcmsSt;
            this.clienteSuframa = clienteSuframa;
            this.categoriaId = categoriaId;
            this.produtoPrecoTabelaOriginal = precoProdutoTabela;
        }

        /// <summary>
        /// Each property pairs a readonly field with an init accessor so that 'with' expressions
        /// and the copy constructor can set it. Names with a leading underscore expose the raw
        /// input, and some have a public counterpart that applies rules, such as CotacaoMoeda or
        /// PrecoFinal.
        /// </summary>
        public int Id { get => id; init => id = value; }

        public int PedidoId { get => pedidoId; init => pedidoId = value; }

        public ModeloProduto Produto { get => produto; init => produto = value; }

        public ModeloTabelaPreco TabelaPreco { get => tabelaPreco; init => tabelaPreco = value; }

        public decimal _cotacaoMoeda { get => cotacaoMoeda; init => cotacaoMoeda = value; }

        public Quantidade Quantidade { get => quantidade; init => quantidade = value; }

        public decimal[] _descontosVendedor { get => descontosVendedor; init => descontosVendedor = value; }

        public Desconto[] _descontosDePromocao { get => descontosDePromocao; init => descontosDePromocao = value; }

        public Desconto[] _descontosDePolitica { get => descontosDePolitica; init => descontosDePolitica = value; }

        public Desconto[] _sugestaoDeDescontos { get => sugestaoDeDescontos; init => sugestaoDeDescontos = value; }

        public string Moeda { get => moeda; init => moeda = value; }

        public decimal? _precoFinal { get => precoFinal; init => precoFinal = value; }

        public decimal _ipi { get => ipi; init => ipi = value; }

        public string TipoIpi { get => tipoIpi; init => tipoIpi = value; }

        public decimal ValorFreteUnitario { get => valorFreteUnitario; init => valorFreteUnitario = value; }

        public bool PossuiSaldoFlex { get => possuiSaldoFlex; init => possuiSaldoFlex = value; }

        public string InformacoesAdicionais { get => informacoesAdicionais; init => informacoesAdicionais = value; }

        public int? Ordem { get => ordem; init => ordem = value; }

        public decimal? _precoMinimo { get => precoMinimo; init => precoMinimo = value; }

        public bool _temAcessoAoBetaDeCasasDecimais { get => temAcessoAoBetaDeCasasDecimais; init => temAcessoAoBetaDeCasasDecimais = value; }

        public bool _temAcessoAoRecursoConfiguracaoST { get => temAcessoAoRecursoConfiguracaoST; init => temAcessoAoRecursoConfiguracaoST = value; }

        public decimal? _aliquotaProdutoST { get => aliquotaProdutoST; init => aliquotaProdutoST = value; }

        public int? ProdutoGradeSnapshotID { get => produtoGradeSnapshotID; init => produtoGradeSnapshotID = value; }

        public string _grupoGrade { get => grupoGrade; init => grupoGrade = value; }

        public ModeloConfiguracaoRentabilidade _configuracaoRentabilidade { get => configuracaoRentabilidade; init => configuracaoRentabilidade = value; }

        public string ProdutoAgregadorCodigo { get => produtoAgregadorCodigo; init => produtoAgregadorCodigo = value; }

        public string ProdutoAgregadorNome { get => produtoAgregadorNome; init => produtoAgregadorNome = value; }

        public IConfiguracaoIcmsSt _configuracaoIcmsSt { get => configuracaoIcmsSt; init => configuracaoIcmsSt = value; }

        public string _clienteSuframa { get => clienteSuframa; init => clienteSuframa = value; }

        public int? CategoriaId { get => categoriaId; init => categoriaId = value; }

        public decimal? _produtoPrecoTabelaOriginal { get => produtoPrecoTabelaOriginal; init => produtoPrecoTabelaOriginal = value; }

        /// <summary>
        /// The user-declared copy constructor that every 'with' expression in this record runs
        /// before applying its initializers. It copies the inputs and sets the cached calculations
        /// to null, so a copy never reuses values computed for different inputs.
        /// </summary>
        public ModeloItemPedido(ModeloItemPedido outro)
        {
            Id = outro.Id;
            PedidoId = outro.PedidoId;
            Produto = outro.Produto;
            TabelaPreco = outro.TabelaPreco;
            _cotacaoMoeda = outro._cotacaoMoeda;
            Quantidade = outro.Quantidade;
            _descontosVendedor = outro._descontosVendedor;
            _descontosDePromocao = outro._descontosDePromocao;
            _descontosDePolitica = outro._descontosDePolitica;
            _sugestaoDeDescontos = outro._sugestaoDeDescontos;
            Moeda = outro.Moeda;
            // Copies the filtered PrecoFinal rather than the raw field. A copy therefore gets null
            // here whenever the source had any discount, or whenever its manual price equalled its
            // table price.
            _precoFinal = outro.PrecoFinal;
            _ipi = outro._ipi;
            TipoIpi = outro.TipoIpi;
            ValorFreteUnitario = outro.ValorFreteUnitario;
            PossuiSaldoFlex = outro.PossuiSaldoFlex;
            InformacoesAdicionais = outro.InformacoesAdicionais;
            Ordem = outro.Ordem;
            _precoMinimo = outro._precoMinimo;
            _temAcessoAoBetaDeCasasDecimais = outro._temAcessoAoBetaDeCasasDecimais;
            _temAcessoAoRecursoConfiguracaoST = outro._temAcessoAoRecursoConfiguracaoST;
            _aliquotaProdutoST = outro._aliquotaProdutoST;
            ProdutoGradeSnapshotID = outro.ProdutoGradeSnapshotID;
            // Reading GrupoGrade can generate and cache an identifier on the source for GradeV3
            // products. Because this read happens before _grupoGradeString is copied, both fields
            // of the copy hold the same value.
            _grupoGrade = outro.GrupoGrade;
            _configuracaoRentabilidade = outro._configuracaoRentabilidade;
            _configuracaoIcmsSt = outro._configuracaoIcmsSt;
            _clienteSuframa = outro._clienteSuframa;
            CategoriaId = outro.CategoriaId;
            _grupoGradeString = outro._grupoGradeString;
            ProdutoAgregadorCodigo = outro.ProdutoAgregadorCodigo;
            ProdutoAgregadorNome = outro.ProdutoAgregadorNome;
            _produtoPrecoTabelaOriginal = outro._produtoPrecoTabelaOriginal;

            // Campos derivados/cacheados que devem ser recalculados na cópia
            _produtoPrecoTabela = null;
            _ipiArredondado = null;
            _precoMinimoArredondado = null;
            _saldoFlex = null;
            _quantidadeCalculada = null;
            _apenasDescontosDoVendedor = null;
            _apenasAcrescimosDoVendedor = null;
            _precoLiquidoCalculado = null;
            _tevePrecoAlteradoManualmente = null;
            _subtotal = null;
            _pesoBrutoTotal = null;
            _aliquotaST = null;
            _totalEmProdutos = null;
            _rentabilidade = null;
            _precoLiquidoEmReais = null;
            _valorUnitarioDeIpi = null;
            _baseCalculoSt = null;
            _precoDeTabelaEmReais = null;
            _baseCalculoIcmsDestinoMva = null;
            _st = null;
            _valorTotalDeIpi = null;
            _valorUnitarioStCalculado = null;
            _valorTotalDeSt = null;
        }

        /// <summary>
        /// Outputs follow the constructor's parameter order, so a deconstructed tuple can be passed
        /// back into the constructor. Unlike the copy constructor, it returns the raw _precoFinal.
        /// </summary>
        public void Deconstruct(
            out int Id,
            out int PedidoId,
            out ModeloProduto Produto,
            out ModeloTabelaPreco TabelaPreco,
            out decimal _cotacaoMoeda,
            out Quantidade Quantidade,
            out decimal[] _descontosVendedor,
            out Desconto[] _descontosDePromocao,
            out Desconto[] _descontosDePolitica,
            out Desconto[] _sugestaoDeDescontos,
            out string Moeda,
            out decimal? _precoFinal,
            out decimal _ipi,
            out string TipoIpi,
            out decimal ValorFreteUnitario,
            out bool PossuiSaldoFlex,
            out string InformacoesAdicionais,
            out int? Ordem,
            out decimal? _precoMinimo,
            out bool _temAcessoAoBetaDeCasasDecimais,
            out bool _temAcessoAoRecursoConfiguracaoST,
            out decimal? _aliquotaProdutoST,
            out int? ProdutoGradeSnapshotID,
            out string _grupoGrade,
            out ModeloConfiguracaoRentabilidade _configuracaoRentabilidade,
            out string ProdutoAgregadorCodigo,
            out string ProdutoAgregadorNome,
            out IConfiguracaoIcmsSt _configuracaoIcmsSt,
            out string _clienteSuframa,
            out int? CategoriaId,
            out decimal? _produtoPrecoTabelaOriginal)
        {
            Id = this.Id;
            PedidoId = this.PedidoId;
            Produto = this.Produto;
            TabelaPreco = this.TabelaPreco;
            _cotacaoMoeda = this._cotacaoMoeda;
            Quantidade = this.Quantidade;
            _descontosVendedor = this._descontosVendedor;
            _descontosDePromocao = this._descontosDePromocao;
            _descontosDePolitica = this._descontosDePolitica;
            _sugestaoDeDescontos = this._sugestaoDeDescontos;
            Moeda = this.Moeda;
            _precoFinal = this._precoFinal;
            _ipi = this._ipi;
            TipoIpi = this.TipoIpi;
            ValorFreteUnitario = this.ValorFreteUnitario;
            PossuiSaldoFlex = this.PossuiSaldoFlex;
            InformacoesAdicionais = this.InformacoesAdicionais;
            Ordem = this.Ordem;
            _precoMinimo = this._precoMinimo;
            _temAcessoAoBetaDeCasasDecimais = this._temAcessoAoBetaDeCasasDecimais;
            _temAcessoAoRecursoConfiguracaoST = this._temAcessoAoRecursoConfiguracaoST;
            _aliquotaProdutoST = this._aliquotaProdutoST;
            ProdutoGradeSnapshotID = this.ProdutoGradeSnapshotID;
            _grupoGrade = this._grupoGrade;
            _configuracaoRentabilidade = this._configuracaoRentabilidade;
            ProdutoAgregadorCodigo = this.ProdutoAgregadorCodigo;
            ProdutoAgregadorNome = this.ProdutoAgregadorNome;
            _configuracaoIcmsSt = this._configuracaoIcmsSt;
            _clienteSuframa = this._clienteSuframa;
            CategoriaId = this.CategoriaId;
            _produtoPrecoTabelaOriginal = this._produtoPrecoTabelaOriginal;
        }

        public decimal CotacaoMoeda
        {
            get
            {
                // Example: a stored rate of 0 or -2 reads as 1, so prices stay unconverted instead
                // of turning to zero. A rate of 5.2 is returned as is.
                if (_cotacaoMoeda <= 0)
                    return 1;

                return _cotacaoMoeda;
            }
        }

        public string GrupoGrade
        {
            get
            {
                // The cached string is checked first, so after the first generation every read on
                // this instance returns the same identifier.
                if (string.IsNullOrWhiteSpace(_grupoGradeString))
                    return ObterGrupoGrade();

                return _grupoGradeString;
            }
        }

        private string ObterGrupoGrade()
        {
            // Only GradeV3 products have a group. Any other version returns null on each read and
            // caches nothing.
            if (Produto.VersaoGrade != VersaoGrade.GradeV3)
                return null;

            // A stored group is reused. Otherwise a new GUID without hyphens (32 hex characters)
            // is generated once for this instance.
            _grupoGradeString = string.IsNullOrWhiteSpace(_grupoGrade) ? Guid.NewGuid().ToString().Replace("-", "") : _grupoGrade;
            return _grupoGradeString;
        }

        /// <summary>
        /// Preco final
        /// </summary>
        public decimal? PrecoFinal
        {
            get
            {
                // The stored price is returned only when all three discount lists are empty and it
                // differs from the table price, where a null stored price counts as 0. Example:
                // with table price 100 and no discounts, a stored 90 gives 90, a stored 100 gives
                // null and a null stays null. Reading this also fills the ProdutoPrecoTabela
                // cache.
                if (!DescontosEAcrescimosDoVendedor.Any()
                    && !DescontosDePolitica.Any()
                    && !DescontosDePromocao.Any()
                    && ProdutoPrecoTabela != _precoFinal.GetValueOrDefault())
                    return _precoFinal;

                return null;
            }
        }

        public IConfiguracaoIcmsSt ConfiguracaoIcmsSt
        {
            get
            {
                // The feature flag takes priority over the supplied configuration, so each ST
                // calculation that checks for null behaves as though there were no configuration
                // while the flag is off.
                if (!_temAcessoAoRecursoConfiguracaoST)
                    return null;

                return _configuracaoIcmsSt;
            }
        }

        /// <summary>
        /// Existe no modelo pedido.
        /// </summary>
        public bool ExisteNoModeloPedido => Id != 0;

        /// <summary>
        /// Produto id.
        /// </summary>
        public int ProdutoId => Produto.Id;

        /// <summary>
        /// Tabela preco Id
        /// </summary>
        public int TabelaPrecoId => TabelaPreco?.Id ?? 0;

        /// <summary>
        /// Produtp preco tabela
        /// </summary>
        public decimal ProdutoPrecoTabela
        {
            // Same lazy pattern as the other cached getters. HasValue on the cache decides whether
            // to compute. The result, including 0, is stored so the calculation runs once per
            // instance.
            get
            {
                decimal valor = _produtoPrecoTabela.GetValueOrDefault();
                if (!_produtoPrecoTabela.HasValue)
                {
                    valor = CalcularProdutoPrecoTabela();
                    _produtoPrecoTabela = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularProdutoPrecoTabela()
        {
            decimal resultado;

            // An explicit original price wins over the price table and is returned unrounded. Only
            // the computed branch below is rounded.
            if (_produtoPrecoTabelaOriginal != null)
                return _produtoPrecoTabelaOriginal.GetValueOrDefault();

            // TabelaPreco must be non-null on this path, unlike TabelaPrecoId. Example with
            // product price 50: Acrescimo of 10 gives 50 + 5 = 55, Desconto of 10 gives 45, and
            // Livre ignores the product and returns the table's fixed value, or 0 when that is
            // null. Missing percentages count as 0.
            resultado = TabelaPreco.TipoPrecoTabela switch
            {
                TipoPrecoTabela.TabelaPadrao => Produto.PrecoTabela,
                TipoPrecoTabela.Acrescimo => Produto.PrecoTabela + (Produto.PrecoTabela * (TabelaPreco.Acrescimo.GetValueOrDefault() / 100)),
                TipoPrecoTabela.Desconto => Produto.PrecoTabela - (Produto.PrecoTabela * (TabelaPreco.Desconto.GetValueOrDefault() / 100)),
                TipoPrecoTabela.Livre => TabelaPreco.ValorTabelaPrecoLivre.GetValueOrDefault(),
                _ => Produto.PrecoTabela,
            };

            // Rounded to the PrecoTabela decimal places, so later steps such as the net price and
            // the flex gap start from the displayed table price.
            resultado = Arredondar(resultado, CamposEnum.PrecoTabela);

            return resultado;
        }

        /// <summary>
        /// Peso dimensoes unitarios do produto
        /// </summary>
        public bool PesoDimensoesUnitario => Produto.PesoDimensoesUnitario == null || Produto.PesoDimensoesUnitario.GetValueOrDefault();

        /// <summary>
        /// Multiplo
        /// </summary>
        public decimal ProdutoMultiplo => Produto.Multiplo == null ? 1 : Produto.Multiplo.GetValueOrDefault();

        /// <summary>
        /// Multiplo parcachegar a conversao
        /// </summary>
        public decimal? ProdutoMultiploParaConversao => Produto.Multiplo;

        /// <summary>
        /// Ipi
        /// </summary>
        public decimal Ipi
        {
            get
            {
                // Rounds the raw IPI rate with the AliquotaIpi decimal places whenever
                // _ipiArredondado holds no value.
                return _ipiArredondado ?? Arredondar(_ipi, CamposEnum.AliquotaIpi);
            }
        }

        /// <summary>
        /// Preco minimo
        /// </summary>
        public decimal PrecoMinimo
        {
            get
            {
                // A missing minimum price becomes 0, which ObterRentabilidadePorPrecoMinimo treats
                // as an undefined grade.
                return _precoMinimoArredondado ?? Arredondar(_precoMinimo.GetValueOrDefault(), CamposEnum.PrecoMinimo);
            }
        }

        /// <summary>
        /// Codigo do produto
        /// </summary>
        public string ProdutoCodigo => Produto.Codigo;

        /// <summary>
        /// Nome do produto
        /// </summary>
        public string ProdutoNome => Produto.Nome;

        /// <summary>
        /// Unidade
        /// </summary>
        public string Unidade => Produto.Unidade;

        /// <summary>
        /// Estoque
        /// </summary>
        public decimal Estoque => Produto.Estoque;

        /// <summary>
        /// Estoque insuficiente
        /// </summary>
        public bool EstoqueInsuficiente => Produto.Estoque < 0;

        /// <summary>
    /// Produto peso bruto
        /// </summary>
        public decimal? ProdutoPesoBruto => Produto.PesoBruto;

        /// <summary>
        /// Saldo flex
        /// </summary>
        public decimal SaldoFlex
        {
            get
            {
                decimal valor = _saldoFlex.GetValueOrDefault();
                if (!_saldoFlex.HasValue)
                {
                    // Depends on PrecoLiquidoCalculado, ProdutoPrecoTabela, QuantidadeCalculada
                    // and CotacaoMoeda, so it fills those caches too.
                    valor = CalcularSaldoFlex(PrecoLiquidoCalculado, ProdutoPrecoTabela);
                    _saldoFlex = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularSaldoFlex(decimal precoLiquido, decimal precoTabela)
        {
            decimal descontoUnitario = ObterDescontoUnitario(precoLiquido, precoTabela);

            // The unit amount times the quantity is rounded with TotalSaldoFlex places, converted
            // by the rate, and negated. Discounts therefore give a negative balance and surcharges
            // a positive one. Example: unit gap 10, quantity 3, rate 1 gives -30.
            return -(Arredondar(descontoUnitario * QuantidadeCalculada, CamposEnum.TotalSaldoFlex) * CotacaoMoeda);
        }

        private decimal ObterDescontoUnitario(decimal precoLiquido, decimal precoTabela)
        {
            // For a manual price the whole gap between table and net price counts against the flex
            // balance. It is converted to reais by the caller, like the other branch.
            if (TevePrecoAlteradoManualmente)
                return precoTabela - precoLiquido;

            // Promotions are applied first and do not count toward the balance themselves. They
            // only lower the price on which policy and seller percentages are taken.
            var descontoDePromocaoApenas = DescontoEntity.CalcularPercentualDeDescontoTotal(
                DescontosDePromocao.Select(x => x.DescontoAplicado));

            precoLiquido = DescontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(precoTabela, descontoDePromocaoApenas);

            decimal acrescimoDasPoliticas = 0;

            // Policy percentages compound on the running price in list order. Each one lowers the
            // price for the next, but only those flagged MovimentaSaldoFlex add to the balance.
            // Example: with a price of 100 after promotions, a flex-moving 10 adds 10 and leaves
            // 90, and a non-moving 5 then removes 4.5 without adding it.
            foreach (var descontoPolitica in DescontosDePolitica)
            {
                var acrescimoDePolitica = precoLiquido * descontoPolitica.DescontoAplicado / 100;
                precoLiquido -= acrescimoDePolitica;

                if (descontoPolitica.MovimentaSaldoFlex)
                {
                    acrescimoDasPoliticas += acrescimoDePolitica;
                }
            }

            // The seller's combined percentage is taken on the price left after policies. Example:
            // 5 on 90 adds 4.5, so with a flex-moving policy of 10 the unit amount is 14.5.
            // Negative seller entries lower the amount.
            var descontoDoVendedor = precoLiquido * DescontoEntity.CalcularPercentualDeDescontoTotal(this.DescontosEAcrescimosDoVendedor) / 100;

            var saldoFlexTotal = acrescimoDasPoliticas + descontoDoVendedor;

            return saldoFlexTotal;
        }

        /// <summary>
        /// Quantidade calculada
        /// </summary>
        public decimal QuantidadeCalculada
        {
            get
            {
                decimal valor = _quantidadeCalculada.GetValueOrDefault();
                if (!_quantidadeCalculada.HasValue)
                {
                    valor = CalcularQuantidade(Quantidade);
                    _quantidadeCalculada = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularQuantidade(Quantidade quantidade)
        {
            var resultado = quantidade.QuantidadeUnica;

            // Only GradeV2 sums the grid lines. Example: lines of 2 and 3.5 give 5.5. Other
            // versions, GradeV3 included, use the single quantity.
            if (quantidade.VersaoGrade == Modelo.VersaoGrade.GradeV2)
                resultado = quantidade.QuantidadeGrade.Sum(qtd => qtd.Quantidade);

            // Rounded with the Quantidade decimal places before caching, so totals, weights and
            // the flex balance all use the same rounded quantity.
            resultado = Arredondar(resultado, CamposEnum.Quantidade);

            return resultado;
        }

        /// <summary>
        /// Apenas descontos
        /// </summary>
        public IEnumerable<decimal> ApenasDescontosDoVendedor
        {
            // The cache holds a deferred Where query, not a list. Each enumeration filters the
            // seller array again through DescontoDePolitica.EhDesconto.
            get => _apenasDescontosDoVendedor ?? (_apenasDescontosDoVendedor = ObterApenasDescontos(DescontosEAcrescimosDoVendedor));
        }

        private static IEnumerable<decimal> ObterApenasDescontos(IReadOnlyList<decimal> descontosVendedor)
        {
            return descontosVendedor.Where(D => DescontoDePolitica.EhDesconto(D));
        }

        /// <summary>
        /// Apenas acrescimos do vendedor.
        /// </summary>
        public IEnumerable<decimal> ApenasAcrescimosDoVendedor
        {
            // Same as above, but keeps the entries that DescontoDePolitica.EhAcrescimo accepts.
            get => _apenasAcrescimosDoVendedor ?? (_apenasAcrescimosDoVendedor = ObterApenasAcrescimos(DescontosEAcrescimosDoVendedor));
        }

        private static IEnumerable<decimal> ObterApenasAcrescimos(IReadOnlyList<decimal> descontosVendedor)
        {
            return descontosVendedor.Where(d => DescontoDePolitica.EhAcrescimo(d));
        }

        /// <summary>
        /// Descontos e acrescimos do vendedor
        /// </summary>
        public IReadOnlyList<decimal> DescontosEAcrescimosDoVendedor => Array.AsReadOnly(_descontosVendedor ?? Array.Empty<decimal>());

        /// <summary>
        /// Preco liquido
        /// </summary>
        public decimal PrecoLiquidoCalculado
        {
            get
            {
                decimal valor = _precoLiquidoCalculado.GetValueOrDefault();
                if (!_precoLiquidoCalculado.HasValue)
                {
                    // Reads TevePrecoAlteradoManualmente and PrecoFinal first. The manual branch
                    // below relies on PrecoFinal having a value whenever that flag is true.
                    valor = CalcularPrecoLiquido(TevePrecoAlteradoManualmente, ProdutoPrecoTabela, PrecoFinal, DescontosEAcrescimosDoVendedor, DescontosDePromocao, DescontosDePolitica);
                    _precoLiquidoCalculado = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularPrecoLiquido(bool tevePrecoAlteradoManualmente, decimal produtoPrecoTabela, decimal? precoFinal, IReadOnlyList<decimal> percentuaisDescontosVendedor, IReadOnlyList<Desconto> percentuaisDescontoPromocoes, IReadOnlyList<Desconto> percentuaisDescontoPoliticas)
        {
            // A manual price skips the discounts entirely. Its value comes from PrecoFinal, which
            // is non-null whenever this flag is true.
            if (tevePrecoAlteradoManualmente)
                return Arredondar(precoFinal.Value, CamposEnum.PrecoLiquido);

            // Seller, promotion and policy percentages go into
            // DescontoEntity.CalcularPercentualDeDescontoTotal as one sequence, and the resulting
            // total is applied to the table price once. Example: a total of 10 on 100 gives 90.
            var descontoTotal = DescontoEntity.CalcularPercentualDeDescontoTotal(
                percentuaisDescontosVendedor
                .Concat(percentuaisDescontoPromocoes.Select(x => x.DescontoAplicado))
                .Concat(percentuaisDescontoPoliticas.Select(x => x.DescontoAplicado)));

            var resultado = produtoPrecoTabela * (1 - descontoTotal / 100);

            // A total above 100 would make the price negative. Example: a total of 120 on 100
            // gives -20, which becomes 0. A negative total, from surcharges, raises the price and
            // is not capped.
            if (resultado < 0)
                resultado = 0;

            resultado = Arredondar(resultado, CamposEnum.PrecoLiquido);

            return resultado;
        }

        /// <summary>
        /// Works out a net price step by step: the seller total is applied first, then each
        /// promotion and each policy percentage compounds on the running price, the result is kept
        /// at 0 or above, and it is rounded with the PrecoLiquido places.
        /// </summary>
        private decimal CalcularPrecoLiquidoDoItem(decimal precoTabela, IReadOnlyList<decimal> descontosVendedor, IReadOnlyList<Desconto> descontosDePromocao, IReadOnlyList<Desconto> descontosDePolitica)
        {
            var precoLiquido = AplicarDescontosDoVendedor(precoTabela, descontosVendedor);

            precoLiquido = AplicarDescontos(descontosDePromocao, precoLiquido);

            precoLiquido = AplicarDescontos(descontosDePolitica, precoLiquido);

            precoLiquido = precoLiquido > 0 ? precoLiquido : 0;

            return Arredondar(precoLiquido, CamposEnum.PrecoLiquido);
        }

        /// <summary>
        /// Teve preco alterado manualmente
        /// </summary>
        public bool TevePrecoAlteradoManualmente
        {
            get
            {
                var valor = _tevePrecoAlteradoManualmente.GetValueOrDefault();
                if (!_tevePrecoAlteradoManualmente.HasValue)
                {
                    valor = ValidarSeTevePrecoAlteradoManualmente();
                    _tevePrecoAlteradoManualmente = valor;
                    return valor;
                }

                return valor;
            }
        }

        private bool ValidarSeTevePrecoAlteradoManualmente()
        {
            // Computed once per instance and cached. Since PrecoFinal already returns null unless
            // the lists are empty and the price differs, the result is true exactly when a manual
            // price survived that filter.
            if (PrecoFinal.HasValue
                && PrecoFinal.Value != ProdutoPrecoTabela
                && !DescontosEAcrescimosDoVendedor.Any()
                && !DescontosDePromocao.Any()
                && !this.DescontosDePolitica.Any())
                return true;

            return false;
        }

        /// <summary>
        /// Descontos de promocao.
        /// </summary>
        public IReadOnlyList<Desconto> DescontosDePromocao => Array.AsReadOnly(_descontosDePromocao ?? Array.Empty<Desconto>());

        /// <summary>
        /// Descontos de política.
        /// </summary>
        public IReadOnlyList<Desconto> DescontosDePolitica => Array.AsReadOnly(_descontosDePolitica ?? Array.Empty<Desconto>());

        /// <summary>
        /// Sugestão de descontos.
        /// </summary>
        public IReadOnlyList<Desconto> SugestaoDeDescontos => Array.AsReadOnly(_sugestaoDeDescontos ?? Array.Empty<Desconto>());

        /// <summary>
        /// Subtotal.
        /// </summary>
        public decimal Subtotal
        {
            get
            {
                decimal valor = _subtotal.GetValueOrDefault();
                if (!_subtotal.HasValue)
                {
                    // Reads TotalEmProdutos, ValorTotalDeIpi and ValorTotalDeSt, so it fills the
                    // whole tax chain. Example: net 10 in reais times 3 units is 30, plus unit IPI
                    // 1 times 3, plus zero ST, gives 33 before rounding with the TotalDoItem
                    // places.
                    valor = CalcularSubtotal(TotalEmProdutos, ValorTotalDeIpi, ValorTotalDeSt);
                    _subtotal = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularSubtotal(decimal totalEmProdutos, decimal valorTotalDeIpi, decimal valorTotalDeSt)
        {
            var resultado = totalEmProdutos + valorTotalDeIpi + valorTotalDeSt;

            resultado = Arredondar(resultado, CamposEnum.TotalDoItem);

            return resultado;
        }

        /// <summary>
        /// Peso bruto total.
        /// </summary>
        public decimal? PesoBrutoTotal
        {
            get
            {
                // The cache test is against null, so a product without gross weight gives null
                // again and recalculates on every read.
                if (_pesoBrutoTotal == null)
                    return _pesoBrutoTotal = CalcularPesoBrutoTotal(PesoDimensoesUnitario, ProdutoPesoBruto, QuantidadeCalculada);

                return _pesoBrutoTotal;
            }
        }

        private decimal? CalcularPesoBrutoTotal(bool pesoEDimensoesUnitarias, decimal? pesoBrutoProduto, decimal quantidade)
        {
            decimal? resultado;

            if (pesoBrutoProduto == null)
            {
                resultado = null;
                return resultado;
            }

            // Unit weight, which is also the default when the product leaves the flag null, simply
            // multiplies. Example: 0.5 kg times 10 units gives 5 kg.
            if (pesoEDimensoesUnitarias)
            {
                resultado = pesoBrutoProduto * quantidade;
                return resultado;
            }

            // Otherwise the product weight refers to one master box of ProdutoMultiplo units,
            // where a null multiple counts as 1.
            resultado = CalcularPeloPesoDaCaixaMaster(quantidade, pesoBrutoProduto.Value, ProdutoMultiplo);

            return resultado;
        }

        private decimal? CalcularPeloPesoDaCaixaMaster(decimal quantidade, decimal pesoBrutoDoProduto, decimal multiplo)
        {
            // Example: 24 units with a multiple of 12 and a box weight of 6 kg give 2 boxes, so 12
            // kg. A multiple of zero throws DivideByZeroException here.
            var pesoBrutoTotal = (quantidade / multiplo) * pesoBrutoDoProduto;

            return pesoBrutoTotal;
        }

        /// <summary>
        /// Aliquota st.
        /// </summary>
        public decimal AliquotaST
        {
            get
            {
                decimal valor = _aliquotaST.GetValueOrDefault();
                if (!_aliquotaST.HasValue)
                {
                    // Reads St, BaseCalculoSt, BaseCalculoIcmsDestinoMva and PrecoLiquidoEmReais,
                    // so ValorUnitarioDeIpi is computed before the rate.
                    valor = CalcularAliquotaSt(St, BaseCalculoSt, ValorFreteUnitario, BaseCalculoIcmsDestinoMva, PrecoLiquidoEmReais);
                    _aliquotaST = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularAliquotaSt(decimal st, decimal baseCalculoSt, decimal valorFreteUnitario, decimal baseCalculoIcmsDestinoMva, decimal precoLiquidoEmReais)
        {
            // No usable configuration: with the ST feature on the rate is 0, and with it off the
            // product's own rounded ST rate is used.
            if (ConfiguracaoIcmsSt == null)
            {
                if (_temAcessoAoRecursoConfiguracaoST)
                    return 0;

                return st;
            }

            // A zero base would divide by zero below, so the rate is 0 in that case.
            if (baseCalculoSt == 0)
                return 0;

            // Works out an effective rate that reproduces the ICMS difference over the ST base.
            // Example: net 100, IPI 10, no freight gives a base of 110. An MVA of 40 gives a
            // destination base of 154, and 18 percent of that is 27.72. A 12 percent credit on 100
            // is 12. Then 15.72 / 110 * 100 = 14.29 at two places, and 110 * 14.29 / 100 later
            // gives about 15.72 per unit.
            if (ConfiguracaoIcmsSt._tipoSt == "MVA")
            {
                var icmsDestino = ConfiguracaoIcmsSt._icmsDestino / 100;
                var icmsCredito = ConfiguracaoIcmsSt._icmsCredito / 100;

                var icmsTotalDestino = baseCalculoIcmsDestinoMva * icmsDestino;

                var icmsTotalCredito = (precoLiquidoEmReais + valorFreteUnitario) * icmsCredito;

                var aliquotaST = icmsTotalDestino - icmsTotalCredito;

                return Arredondar(aliquotaST / baseCalculoSt * 100, CamposEnum.St);
            }

            // Same formula, but the destination ICMS is taken on the configured PMC value instead
            // of the MVA base.
            if (ConfiguracaoIcmsSt._tipoSt == "PMC")
            {
                var icmsDestino = ConfiguracaoIcmsSt._icmsDestino / 100;
                var icmsCredito = ConfiguracaoIcmsSt._icmsCredito / 100;

                var icmsTotalDestino = ConfiguracaoIcmsSt._valorPmc * icmsDestino;

                var icmsTotalCredito = (precoLiquidoEmReais + valorFreteUnitario) * icmsCredito;

                var aliquotaST = icmsTotalDestino - icmsTotalCredito;

                return Arredondar(aliquotaST / baseCalculoSt * 100, CamposEnum.St);
            }

            // Type names are compared as exact, case-sensitive strings, so any other value yields
            // a zero rate.
            return 0;
        }

        /// <summary>
        /// Usa a grades
        /// </summary>
        public bool UsaGrade => Quantidade.UsaGrade();

        /// <summary>
        /// Versao da grade.
        /// </summary>
        public VersaoGrade VersaoGrade => Quantidade.VersaoGrade;

        /// <summary>
        /// Zero entries are skipped, and each remaining percentage compounds on the running price.
        /// Example: 10 then 5 on 100 gives 90, then 85.5. Negative entries raise the price.
        /// </summary>
        private static decimal AplicarDescontos(IReadOnlyList<Desconto> descontos, decimal precoLiquido)
        {
            foreach (var desconto in descontos.Where(d => d.DescontoAplicado != 0))
            {
                precoLiquido -= precoLiquido * desconto.DescontoAplicado * 0.01m;
            }

            return precoLiquido;
        }

        private decimal AplicarDescontosDoVendedor(decimal precoTabela, IReadOnlyList<decimal> descontosVendedor)
        {
            // Seller entries are combined by the shared helper into one total and applied once,
            // not compounded entry by entry.
            var percentualDeDescontoTotal = DescontoEntity.CalcularPercentualDeDescontoTotal(descontosVendedor);

            return precoTabela * (1 - percentualDeDescontoTotal / 100);
        }

        /// <summary>
        /// Total em produtos.
        /// </summary>
        public decimal TotalEmProdutos
        {
            get
            {
                var valor = _totalEmProdutos ?? 0m;
                if (_totalEmProdutos == null)
                {
                    // Not rounded here. Rounding happens once on the subtotal.
                    valor = this.CalcularTotalEmProdutos(PrecoLiquidoEmReais, QuantidadeCalculada);

                    _totalEmProdutos = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularTotalEmProdutos(decimal precoLiquidoEmReais, decimal quantidadeCalculada)
        {
            return precoLiquidoEmReais * quantidadeCalculada;
        }

        private decimal Arredondar(decimal valor, CamposEnum campo)
        {
            // Decimal places come per field from ObterConfiguracoesDoCampo, and the beta flag can
            // change them.
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(campo, _temAcessoAoBetaDeCasasDecimais);

            // AwayFromZero rounds midpoints up in magnitude. Example: 2.345 at two places gives
            // 2.35, where the default banker's rounding would give 2.34.
            var arredondado = Math.Round(valor, configuracoesDoCampo.CasasDecimais, MidpointRounding.AwayFromZero);

            return arredondado;
        }

        /// <summary>
        /// Rentabilidade.
        /// </summary>
        public RentabilidadeEnum Rentabilidade
        {
            get
            {

                RentabilidadeEnum valor = _rentabilidade.GetValueOrDefault();
                if (!_rentabilidade.HasValue)
                {
                    valor = CalcularRentabilidadeDoItem();
                    _rentabilidade = valor;
                    return valor;
                }

                return valor;
            }
        }

        private RentabilidadeEnum CalcularRentabilidadeDoItem()
        {
            // Without a profitability configuration no grade can be computed.
            if (_configuracaoRentabilidade == null)
                return RentabilidadeEnum.Indefinida;

            return ObterRentabilidade();
        }

        private RentabilidadeEnum ObterRentabilidadePorPrecoMinimo()
        {
            // Zero also covers a missing minimum price, since PrecoMinimo turns null into 0.
            if (this.PrecoMinimo == 0)
            {
                return RentabilidadeEnum.Indefinida;
            }
            // The parameter named precoTabela receives the minimum price here. Example: net 110
            // against minimum 100 gives 110 * 100 / 100 - 100 = 10 percent.
            var percentualDeRentabilidade = PercentualDeRentabilidadePorPrecoMinimo(PrecoLiquidoCalculado, PrecoMinimo);

            // Higher is better: bands are tested from FaixaOtimo down, so with FaixaOtimo 10 a
            // result of 10 is already Otimo. Anything below FaixaRegular is Ruim.
            if (percentualDeRentabilidade >= this._configuracaoRentabilidade.FaixaOtimo)
            {
                return RentabilidadeEnum.Otimo;
            }
            else if (percentualDeRentabilidade >= this._configuracaoRentabilidade.FaixaBom)
            {
                return RentabilidadeEnum.Bom;
            }
            else if (percentualDeRentabilidade >= this._configuracaoRentabilidade.FaixaRegular)
            {
                return RentabilidadeEnum.Regular;
            }
            return RentabilidadeEnum.Ruim;
        }

        private RentabilidadeEnum ObterRentabilidadePorDesconto()
        {
            var percentualDeRentabilidade = this.PercentualDeRentabilidadePorDesconto();

            // Lower is better here, because the value is a discount: bands are tested with <= from
            // FaixaOtimo upward, and anything above FaixaRegular is Ruim.
            if (percentualDeRentabilidade <= this._configuracaoRentabilidade.FaixaOtimo)
            {
                return RentabilidadeEnum.Otimo;
            }
            else if (percentualDeRentabilidade <= this._configuracaoRentabilidade.FaixaBom)
            {
                return RentabilidadeEnum.Bom;
            }
            else if (percentualDeRentabilidade <= this._configuracaoRentabilidade.FaixaRegular)
            {
                return RentabilidadeEnum.Regular;
            }
            return RentabilidadeEnum.Ruim;
        }

        private RentabilidadeEnum ObterRentabilidade()
        {
            // Only the two known types give a grade. Any other type is Indefinida.
            if (this._configuracaoRentabilidade.Tipo == TipoRentabilidadeEnum.PorPrecoMinimo)
            {
                return this.ObterRentabilidadePorPrecoMinimo();
            }
            else if (this._configuracaoRentabilidade.Tipo == TipoRentabilidadeEnum.PorDesconto)
            {
                return this.ObterRentabilidadePorDesconto();
            }
            return RentabilidadeEnum.Indefinida;
        }

        private decimal PercentualDeRentabilidadePorPrecoMinimo(decimal precoLiquido, decimal precoTabela)
        {
            if (precoTabela != 0)
            {
                // Returns how far the first price sits above or below the second, in percent.
                // Example: 90 against 100 gives -10. A zero divisor gives 0 instead of throwing.
                return (precoLiquido * 100.0m) / precoTabela - 100.0m;
            }
            return 0;
        }

        private decimal PercentualDeRentabilidadePorDesconto()
        {
            var todosOsAcrescimosOuDescontos = this.ObterTodosOsDescontos();

            // With any discount entry, the combined total of all lists is the measure. With none,
            // it falls back to comparing the net price with the table price. Example: a manual 90
            // on a table price of 100 gives -10.
            if (todosOsAcrescimosOuDescontos.Any())
            {
                return DescontoEntity.CalcularPercentualDeDescontoTotal(todosOsAcrescimosOuDescontos);
            }

            return this.PercentualDeRentabilidadePorPrecoMinimo(PrecoLiquidoCalculado, ProdutoPrecoTabela);
        }

        public List<decimal> ObterTodosOsDescontos()
        {
            // Seller entries come first, then promotions, then policies. The list is materialized,
            // so callers get a snapshot.
            return DescontosEAcrescimosDoVendedor
                .Concat(DescontosDePromocao.Select(desconto => desconto.DescontoAplicado))
                .Concat(DescontosDePolitica.Select(desconto => desconto.DescontoAplicado))
                .ToList();
        }

        private decimal PrecoLiquidoEmReais
        {
            get
            {
                decimal valor = _precoLiquidoEmReais.GetValueOrDefault();
                if (!_precoLiquidoEmReais.HasValue)
                {
                    // Not rounded: the rate is applied to the already rounded net price, and the
                    // result feeds totals, IPI and ST directly.
                    valor = CalcularPrecoLiquidoEmReais(PrecoLiquidoCalculado, CotacaoMoeda);
                    _precoLiquidoEmReais = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularPrecoLiquidoEmReais(decimal precoLiquido, decimal cotacaoMoeda)
        {
            return precoLiquido * cotacaoMoeda;
        }

        private decimal ValorUnitarioDeIpi
        {
            get
            {
                decimal valor = _valorUnitarioDeIpi.GetValueOrDefault();
                if (!_valorUnitarioDeIpi.HasValue)
                {
                    // The IPI amount per unit comes from the shared calculation, using the price
                    // in reais, the rounded rate and the IPI type.
                    valor = Impostos.Calculos.ValorUnitarioDeIpi.Executar(PrecoLiquidoEmReais, Ipi, TipoIpi);
                    _valorUnitarioDeIpi = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal BaseCalculoSt
        {
            get
            {
                decimal valor = _baseCalculoSt.GetValueOrDefault();
                if (!_baseCalculoSt.HasValue)
                {
                    // The ST base adds the IPI and freight to the net price in reais. Example: 100
                    // + 10 + 0 = 110.
                    valor = CalcularBaseCalculoSt(PrecoLiquidoEmReais, ValorUnitarioDeIpi, ValorFreteUnitario);
                    _baseCalculoSt = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularBaseCalculoSt(decimal precoLiquidoEmReais, decimal valorUnitarioDeIpi, decimal valorFreteUnitario)
        {
            return precoLiquidoEmReais + valorUnitarioDeIpi + valorFreteUnitario;
        }

        private decimal PrecoDeTabelaEmReais
        {
            get
            {
                decimal valor = _precoDeTabelaEmReais.GetValueOrDefault();
                if (!_precoDeTabelaEmReais.HasValue)
                {
                    // Uses the rounded table price, and the conversion is rounded again with the
                    // PrecoTabela places. It is only needed by the MVA base.
                    valor = CalcularPrecoDeTabelaEmReais(ProdutoPrecoTabela, CotacaoMoeda);

                    _precoDeTabelaEmReais = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularPrecoDeTabelaEmReais(decimal produtoPrecoTabela, decimal cotacaoMoeda)
        {
            var resultado = produtoPrecoTabela * cotacaoMoeda;

            resultado = Arredondar(resultado, CamposEnum.PrecoTabela);

            return resultado;
        }

        private decimal BaseCalculoIcmsDestinoMva
        {
            get
            {
                decimal valor = _baseCalculoIcmsDestinoMva.GetValueOrDefault();
                if (!_baseCalculoIcmsDestinoMva.HasValue)
                {
                    valor = CalcularBaseCalculoIcmsDestinoMva(PrecoLiquidoEmReais, PrecoDeTabelaEmReais, ValorUnitarioDeIpi, ValorFreteUnitario);
                    _baseCalculoIcmsDestinoMva = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularBaseCalculoIcmsDestinoMva(decimal precoLiquidoEmReais, decimal precoDeTabelaEmReais, decimal valorUnitarioDeIpi, decimal valorFreteUnitario)
        {
            // Also 0 while the ST feature is off, since the configuration then reads as null.
            if (ConfiguracaoIcmsSt == null)
                return 0;

            // Turns the MVA percentage into a multiplier. Example: 40 gives 1.4.
            var mvaDestino = (100 + this.ConfiguracaoIcmsSt._valorMva) / 100;

            var valorPadrao = precoLiquidoEmReais;
            // Only the exact value TABELA_DE_PRECO switches the starting price to the table price
            // in reais. Anything else keeps the net price.
            if (this.ConfiguracaoIcmsSt._precoConsideradoNoCalculo == "TABELA_DE_PRECO")
            {
                valorPadrao = precoDeTabelaEmReais;
            }

            var baseCalculo = (valorPadrao + valorUnitarioDeIpi + valorFreteUnitario) * mvaDestino;

            // A reduction is a percentage off the base. Example: 10 on 154 leaves 138.6.
            if (this.ConfiguracaoIcmsSt._reducaoDeBase != 0)
            {
                baseCalculo -= baseCalculo * this.ConfiguracaoIcmsSt._reducaoDeBase / 100;
            }

            return baseCalculo;
        }

        private decimal St
        {
            get
            {
                decimal valor = _st.GetValueOrDefault();
                if (!_st.HasValue)
                {
                    valor = CalcularSt();
                    _st = valor;
                    return valor;
                }
                return valor;
            }
        }

        private decimal CalcularSt()
        {
            // A missing product ST rate counts as 0, and the result is rounded with the St places.
            var resultado = _aliquotaProdutoST ?? 0m;

            resultado = Arredondar(resultado, CamposEnum.St);

            return resultado;
        }

        public decimal ValorTotalDeIpi
        {
            get
            {
                decimal valor = _valorTotalDeIpi.GetValueOrDefault();
                if (!_valorTotalDeIpi.HasValue)
                {
                    // Per-unit IPI times the rounded quantity, left unrounded until the subtotal.
                    valor = CalcularValorTotalDeIpi(ValorUnitarioDeIpi, QuantidadeCalculada);
                    _valorTotalDeIpi = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularValorTotalDeIpi(decimal valorUnitarioDeIpi, decimal quantidadeCalculada)
        {
            return valorUnitarioDeIpi * quantidadeCalculada;
        }

        private decimal ValorUnitarioStCalculado
        {
            get
            {
                decimal valor = _valorUnitarioStCalculado.GetValueOrDefault();
                if (!_valorUnitarioStCalculado.HasValue)
                {
                    valor = CalcularValorUnitarioSt(AliquotaST, BaseCalculoSt);
                    _valorUnitarioStCalculado = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularValorUnitarioSt(decimal aliquotaSt, decimal baseCalculoSt)
        {
            // A zero rate ends early, so the ST base is not computed for an item without ST.
            if (aliquotaSt == 0)
                return 0;

            return baseCalculoSt * aliquotaSt / 100;
        }

        public decimal ValorTotalDeSt
        {
            get
            {
                decimal valor = _valorTotalDeSt.GetValueOrDefault();
                if (!_valorTotalDeSt.HasValue)
                {
                    // Reads AliquotaST, so it triggers the whole ST chain above.
                    valor = CalcularValorTotalDeSt(ValorUnitarioStCalculado, QuantidadeCalculada);
                    _valorTotalDeSt = valor;
                    return valor;
                }

                return valor;
            }
        }

        private decimal CalcularValorTotalDeSt(decimal valorUnitarioDeStCalculado, decimal quantidadeCalculada)
        {
            return valorUnitarioDeStCalculado * quantidadeCalculada;
        }

        internal ModeloItemPedido AlterarQuantidade(Quantidade quantidade)
        {
            // Only the quantity changes. The copy gets the filtered PrecoFinal from the copy
            // constructor and recomputes everything else.
            var outro = this with { Quantidade = quantidade };

            return outro;
        }

        internal ModeloItemPedido AlterarTabelaPreco(ModeloTabelaPreco modeloTabelaPreco)
        {
            // The manual price and the original table price are cleared so that the new table's
            // own price applies.
            var outro = this with { TabelaPreco = modeloTabelaPreco, _precoFinal = null, _produtoPrecoTabelaOriginal = null };

            return outro;
        }

        internal ModeloItemPedido SubstituirAcrescimosDoVendedor(decimal[] acrescimosVendedor)
        {
            // Requires a non-null seller array. Entries above zero (discounts) are kept, all old
            // surcharges are dropped, and the new ones are appended.
            var descontosVendedorTotal = _descontosVendedor.Where(d => d > 0);

            // _precoFinal takes this instance's cached table price, which is null if that cache
            // was never filled. When the copy computes the same table price, PrecoFinal compares
            // equal and reads as null.
            var outro = this with { _precoFinal = _produtoPrecoTabela, _descontosVendedor = descontosVendedorTotal.Concat(acrescimosVendedor).ToArray() };

            return outro;
        }

        internal ModeloItemPedido SubstituirDescontosDoVendedor(decimal[] descontosVendedor)
        {
            // Mirror of the surcharge version: entries below zero are kept and the discounts are
            // replaced.
            var acrescimosVendedorTotal = _descontosVendedor.Where(d => d < 0);

            var outro = this with { _precoFinal = _produtoPrecoTabela, _descontosVendedor = acrescimosVendedorTotal.Concat(descontosVendedor).ToArray() };

            return outro;
        }

        internal ModeloItemPedido SubstituirAcrescimosEDescontosDoVendedor(decimal[] acrescimosEDescontosVendedor)
        {
            // Replaces the whole seller list, with the same _precoFinal handling as the two
            // methods above.
            var outro = this with { _precoFinal = _produtoPrecoTabela, _descontosVendedor = acrescimosEDescontosVendedor };

            return outro;
        }

        internal ModeloItemPedido AlterarDescontosDePromocao(Desconto[] descontosDePromocao)
        {
            // Stored as given. A null array later reads as empty through DescontosDePromocao.
            var outro = this with { _descontosDePromocao = descontosDePromocao };

            return outro;
        }

        internal ModeloItemPedido AlterarDescontosDePolitica(Desconto[] descontosDePolitica)
        {
            var outro = this with { _descontosDePolitica = descontosDePolitica };

            return outro;
        }

        internal ModeloItemPedido AlterarSugestaoDeDescontos(Desconto[] sugestaoDeDescotnos)
        {
            var outro = this with { _sugestaoDeDescontos = sugestaoDeDescotnos };

            return outro;
        }

        internal ModeloItemPedido AlterarDescontosDePolitica(int regraId, decimal descontoAplicado)
        {
            // Requires a non-null policy array, because Array.FindIndex throws on null. Only the
            // first discount with the given rule id is changed.
            var index = Array.FindIndex(_descontosDePolitica, (d) => d.RegraId == regraId);

            if (index > -1)
            {
                var desconto = _descontosDePolitica[index];

                // The array is cloned before the change, so this instance keeps its own
                // discounts and only the 'with' copy sees the changed discount.
                var descontosDePolitica = (Desconto[])_descontosDePolitica.Clone();
                descontosDePolitica[index] = desconto.AlterarDescontoAplicado(descontoAplicado);

                var outro = this with { _descontosDePolitica = descontosDePolitica };

                return outro;
            }
            else
            {
                // No matching rule returns the same instance, not a copy, so reference equality
                // shows that nothing changed.
                return this;
            }
        }

        internal ModeloItemPedido AlterarCotacao(decimal cotacao)
        {
            // The raw value is stored. Zero or negative values still read as 1 through
            // CotacaoMoeda.
            var outro = this with { _cotacaoMoeda = cotacao };

            return outro;
        }

        internal ModeloItemPedido AlterarPrecoFinal(decimal precoFinal)
        {
            // A manual price is refused while promotion or policy discounts exist, and the current
            // instance comes back unchanged. Both arrays must be non-null here.
            if (_descontosDePromocao.Length > 0
                || _descontosDePolitica.Length > 0)
                return this;
            
            // Clears all three discount lists so that PrecoFinal can expose the price. Example:
            // table 100, set 90 gives net 90 as a manual price. Setting 100 makes PrecoFinal null,
            // so the net price is recalculated from the table as 100.
            var outro = this with { _descontosVendedor = Array.Empty<decimal>(), _descontosDePromocao = Array.Empty<Desconto>(), _descontosDePolitica = Array.Empty<Desconto>(), _precoFinal = precoFinal };

            return outro;
        }

        internal ModeloItemPedido AlterarInformacoesAdicionais(string informacoesAdicionais)
        {
            var outro = this with { InformacoesAdicionais = informacoesAdicionais };

            return outro;
        }

        public ModeloItemPedido AlterarAliquotaST(decimal aliquotaST)
        {
            // Changes only the product's own ST rate, which is used when no ST configuration
            // applies.
            var outro = this with { _aliquotaProdutoST = aliquotaST };

            return outro;
        }

        public ModeloItemPedido AlterarValorFreteUnitario(decimal valorFreteUnitario)
        {
            var outro = this with { ValorFreteUnitario = valorFreteUnitario };

            return outro;
        }

        internal ModeloItemPedido AdicionarAcrescimosOuDescontosDoVendedor(decimal[] acrescimosOuDescontosVendedor)
        {
            // Requires a non-null seller array. New entries are appended after the existing ones
            // and nothing is removed, so repeated calls accumulate.
            var DescontosVendedorTotal = this._descontosVendedor.Clone() as decimal[];

            DescontosVendedorTotal = DescontosVendedorTotal
                .Concat(acrescimosOuDescontosVendedor)
                .ToArray();

            var outro = this with { _descontosVendedor = DescontosVendedorTotal };

            return outro;
        }

        /// <summary>
        /// Quantidade formatada
        /// </summary>
        public string QuantidadeFormatada => _quantidadeFormatada ??= FormatarQuantidade(QuantidadeCalculada);

        private string FormatarQuantidade(decimal quantidadeCalculada)
        {
            var quantidadeFormatada = CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeCalculada);

            return quantidadeFormatada;
        }

        /// <summary>
        /// Peso bruto total formatado
        /// </summary>
        public string PesoBrutoTotalFormatado => _pesoBrutoTotalFormatado ??= FormatarPesoBrutoTotal(PesoBrutoTotal);

        private string FormatarPesoBrutoTotal(decimal? pesoBrutoTotal)
        {
            // A missing or zero weight shows no text at all.
            if (pesoBrutoTotal == null || pesoBrutoTotal == 0)
                return string.Empty;

            var pesoBrutoTotalFormatado = PesoBrutoArredondado(pesoBrutoTotal);

            // The "Subtotal peso:" prefix appears only when the flex balance flag is off.
            if (!PossuiSaldoFlex)
                return $"Subtotal peso: {pesoBrutoTotalFormatado}Kg";

            return $"{pesoBrutoTotalFormatado}Kg";
        }

        private static string PesoBrutoArredondado(decimal? pesoBrutoTotal)
        {
            var pesoBrutoTotalArredondado = pesoBrutoTotal.Value;

            // Always three decimals with the current culture's separators. Example: 1234.5 gives
            // 1,234.500 under en-US. This is separate from the per-field decimal configuration.
            var pesoFormatado = pesoBrutoTotalArredondado.ToString("N" + 3.ToString());

            return pesoFormatado;
        }

        /// <summary>
        /// Cotação da moeda formatado
        /// </summary>
        public string CotacaoMoedaFormatado => _cotacaoMoedaFormatado ??= FormatarCotacaoMoeda(CotacaoMoeda);

        private string FormatarCotacaoMoeda(decimal cotacaoMoeda)
        {
            var cotacaoFormatada = CamposDoItemDoPedido.CotacaoMoeda.Apresentar(cotacaoMoeda);

            return cotacaoFormatada;
        }

        /// <summary>
        /// Preço líquido formatado
        /// </summary>
        public string PrecoLiquidoFormatado => _precoLiquidoFormatado ??= FormatarPrecoLiquido(PrecoLiquidoCalculado);

        private string FormatarPrecoLiquido(decimal precoLiquidoCalculado)
        {
            var precoLiquidoFormatado = CamposDoItemDoPedido.PrecoLiquido.Apresentar(precoLiquidoCalculado);

            return precoLiquidoFormatado;
        }

        /// <summary>
        /// Preço líquido formatado com moeda.
        /// </summary>
        public string PrecoLiquidoFormatadoComMoeda => _precoLiquidoFormatadoComMoeda ??= FormatarPrecoLiquidoComMoeda(PrecoLiquidoCalculado);

        private string FormatarPrecoLiquidoComMoeda(decimal precoLiquidoCalculado)
        {
            var precoLiquidoCalculadoFormatado = CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(precoLiquidoCalculado, Moeda);

            return precoLiquidoCalculadoFormatado;
        }

        /// <summary>
        /// Preço médio por quilo formatado com moeda.
        /// </summary>
        public string PrecoMedioPorQuiloFormatadoComMoeda => _precoMedioPorQuiloFormatadoComMoeda ??= FormatarPrecoMedioPorQuiloComMoeda(Subtotal);

        private string FormatarPrecoMedioPorQuiloComMoeda(decimal subtotal)
        {
            // Subtotal divided by total weight. Example: 33 over 12 kg gives 2.75. A null or zero
            // weight gives 0, because the comparison with null is false.
            var precoLiquidoCalculadoFormatado = CamposDoItemDoPedido.PrecoLiquido
                .ApresentarComMoeda((PesoBrutoTotal > 0) ? (subtotal / PesoBrutoTotal ?? 0) : 0, Moeda);

            return precoLiquidoCalculadoFormatado;
        }

        /// <summary>
        /// Subtotal do item do pedido formatado com moeda.
        /// </summary>
        public string SubtotalItemPedidoComMoeda => _subtotalItemPedidoComMoeda ??= FormatarSubtotalItemPedidoComMoeda(Subtotal);

        private string FormatarSubtotalItemPedidoComMoeda(decimal subtotal)
        {
            // Uses the TotalDoItem field and passes the literal "0" instead of Moeda as the
            // currency argument.
            var subtotalFormatado = CamposDoItemDoPedido.TotalDoItem.ApresentarComMoeda(subtotal, "0");

            return subtotalFormatado;
        }

        /// <summary>
        /// Peso bruto do produto formatado.
        /// </summary>
        public string ProdutoPesoBrutoFormatado => _produtoPesoBrutoFormatado ??= FormatarPesoBrudoDoProduto(ProdutoPesoBruto);

        private string FormatarPesoBrudoDoProduto(decimal? produtoPesoBruto)
        {
            if (produtoPesoBruto != null && produtoPesoBruto != 0)
            {
                return $"Peso bruto do produto: {PesoBrutoArredondado(produtoPesoBruto)}Kg";
            }

            return string.Empty;
        }

        internal string AliquotaSTFormatado => _aliquotaSTFormatado ??= FormatarAliquotaST(AliquotaST);

        private string FormatarAliquotaST(decimal aliquotaSt)
        {
            var aliquotaStFormatada = CamposDoProduto.St.Apresentar(aliquotaSt);

            return aliquotaStFormatada;
        }

        /// <summary>
        /// Saldo flex formatado
        /// </summary>
        public string SaldoFlexFormatado => _saldoFlexFormatado ??= FormatarSaldoFlex(SaldoFlex);

        private string FormatarSaldoFlex(decimal saldoFlex)
        {
            // Uses the same TotalSaldoFlex decimal places that CalcularSaldoFlex rounds with, so
            // the text matches the stored value.
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.TotalSaldoFlex, _temAcessoAoBetaDeCasasDecimais);

            return ApresentarValorMonetarioComMoeda.Executar(saldoFlex, "0", configuracoesDoCampo.CasasDecimais);
        }

        public string IPIFormatado => _ipiFormatado ??= FormatarIPI(Ipi);

        private string FormatarIPI(decimal ipi)
        {
            var ipiFormatado = CamposDoProduto.ValorIpi.Apresentar(ipi);

            return ipiFormatado;
        }

        /// <summary>
        /// Descricao do produto
        /// </summary>
        public string ProdutoDescricao => _produtoDescricao ??= FormatarProdutoDescricao();

        private string FormatarProdutoDescricao()
        {
            // A blank code leaves just the name, with no leading separator.
            if (!string.IsNullOrWhiteSpace(ProdutoCodigo))
            {
                return $"{ProdutoCodigo} - {ProdutoNome}";
            }

            return ProdutoNome;
        }

        /// <summary>
        /// Quantidade formatada com descrição.
        /// </summary>
        public string QuantidadeComDescricao => _quantidadeComDescricao ??= FormatarQuantidadeComDescricao();

        private string FormatarQuantidadeComDescricao()
        {
            return $"Qtde: {QuantidadeFormatada}";
        }

        /// <summary>
        /// Estoque formatado
        /// </summary>
        public string EstoqueFormatado => _estoqueFormatado ??= $"Estoque: {CamposDoItemDoPedido.Quantidade.Apresentar(Estoque)}";

        /// <summary>
        /// Preco da tabela formatado.
        /// </summary>
        public string ProdutoPrecoTabelaComMoeda => _produtoPrecoTabelaComMoeda ??= FormatarProdutoPrecoTabelaComMoeda(ProdutoPrecoTabela);

        private string FormatarProdutoPrecoTabelaComMoeda(decimal produtoPrecoTabela)
        {
            var precoTabelaFormatado = CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(produtoPrecoTabela, Moeda);

            return precoTabelaFormatado;
        }

        /// <summary>
        /// Descontos do vendedor (Somente descontos e acréscimos) formatado.
        /// </summary>
        public string DescontosEAcrescimosDoVendedorFormatado()
        {
            var descontos = DescontosEAcrescimosDoVendedor;

            // When there are no seller entries the text is empty.
            if (descontos.None())
                return string.Empty;

            // Discounts are listed first, each prefixed with a minus sign, in their original
            // order.
            var descontosFormatados = descontos
                    .Where(DescontoDePolitica.EhDesconto)
                    .Select(desconto => "-" + CamposDoItemDoPedido.DescontoDoVendedor.ApresentarComSimbolo(desconto));

            // Surcharges follow, shown as absolute values with a plus sign. Example: entries 5, -2
            // and 3 list 5 and 3 before 2.
            var acrescimosFormatados = descontos
                .Where(DescontoDePolitica.EhAcrescimo)
                .Select(acrescimo => "+" + CamposDoItemDoPedido.DescontoDoVendedor.ApresentarComSimbolo(Math.Abs(acrescimo)));

            // Entries are separated by three spaces.
            var descontosEAcrescimosFormatados = string.Join("   ", descontosFormatados.Concat(acrescimosFormatados));
            return descontosEAcrescimosFormatados;
        }
    }
}
