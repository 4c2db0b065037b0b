/*
 * Immutable order model: every change returns a new ModeloPedido built by the constructor. The
 * constructor sorts the policies by Ordem, turns null arrays into empty ones and spreads the
 * freight over the items as a unit freight. Most single-item changes pass through AlterarItem and
 * AlterarItemNoModeloDoPedido, which copy the items array, replace one slot and reprocess policies
 * with ProcessarPoliticas. The grade V3 overloads instead apply the change to every item of the
 * same grade group without reprocessing. Totals, averages and formatted strings are computed on
 * first read and memoized in nullable fields and dictionaries, which relies on an instance's items
 * not being replaced after the constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Core.Infraestrutura;
using Core.CasasDecimais;
using Core.Clientes;
using Core.Clientes.TagDeClientes;
using Core.Pedidos.Calculos;
using Core.Pedidos.Calculos.Descontos;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais;
using DescontoDePolitica = Core.PoliticasComerciais.DescontoDePolitica;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Filtros;
using Core.Produtos;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.Modelo
{
    public partial record ModeloPedido
    {
        public readonly int Id;
        public readonly int CriadorId;
        public readonly ModeloRepresentada Representada;
        public readonly int EmpresaId;
        public readonly ModeloCliente Cliente;        
        public readonly ModeloEndereco EnderecoEntrega;
        public readonly int CondicaoPagamentoId;
        public readonly int TransportadoraId;
        public readonly decimal? ValorFrete;
        /// <summary>
        /// Optional: when null, Rentabilidade is Indefinida. It is also passed into every item
        /// built by AdicionarItem and AtualizarItem.
        /// </summary>
        public readonly ModeloConfiguracaoRentabilidade ConfiguracaoRentabilidade;
        /// <summary>
        /// Selects the decimal-places configuration used by Arredondar and the formatted values. It
        /// is passed on to each item built here and to every new order.
        /// </summary>
        internal readonly bool _temAcessoAoBetaDeCasasDecimais;
        
        /// <summary>
        /// Non-null after the main constructor, which replaces a null array with an empty one and
        /// then with the freight-updated copy.
        /// </summary>
        private readonly ModeloItemPedido[] _itens;
        /// <summary>
        /// Sorted by Ordem in the constructor; ProcessarPoliticas runs the policies in this order.
        /// </summary>
        private readonly ModeloPolitica[] _politicas;
        private readonly string _status;
        
        /// <summary>
        /// Per-group cache for ObterItensDeGrade, filled on the first request for a group name.
        /// </summary>
        private readonly Dictionary<string, ModeloItemPedido[]> _itensDeGrade = new();
        /// <summary>
        /// Per-group cache for QuantidadeCalculada(string).
        /// </summary>
        private readonly Dictionary<string, decimal> _quantidadeGrade = new();
        /// <summary>
        /// Per-group cache holding the quantity-weighted average net price computed by
        /// PrecoLiquidoMedioDoItem.
        /// </summary>
        private readonly Dictionary<string, decimal> _precoTabelaGradeV3 = new();
        
        /// <summary>
        /// Memo fields for QuantidadeTotal, ValorTotal and TotalSaldoFlex; null means not computed
        /// yet.
        /// </summary>
        private decimal? _quantidadeTotal, _valorTotal, _totalSaldoFlex;
        /// <summary>
        /// Not readonly, unlike the other order fields. Every rebuild passes it into the new
        /// order's constructor, and ObterPedidoParaPolitica copies it into the view given to the
        /// filters.
        /// </summary>
        internal int[] IdsDasTags;
        /// <summary>
        /// Leaves every field at its default, including a null items array, unlike the main
        /// constructor.
        /// </summary>
        public ModeloPedido() { }

        /// <summary>
        /// Wraps the array without copying. The wrapper blocks writes to slots, and items change
        /// only when a new order is built.
        /// </summary>
        public IReadOnlyList<ModeloItemPedido> Itens => Array.AsReadOnly(_itens);

        public IReadOnlyList<ModeloItemPedido> ItensDeGrade(string grupoGrade) => ObterItensDeGrade(grupoGrade);

        /// <summary>
        /// Returns the items of a grade group whose product type is not "A" and whose
        /// QuantidadeUnica is above 0. An empty or blank group name gives a new empty list that is
        /// not cached. Other results are cached per group, so later calls on the same instance
        /// return the same array. Example: a group with lines of quantity 2, 0 and 1 returns the
        /// lines with 2 and 1.
        /// </summary>
        private IReadOnlyList<ModeloItemPedido> ObterItensDeGrade(string grupoGrade)
        {
            if (string.IsNullOrWhiteSpace(grupoGrade))
                return new List<ModeloItemPedido>();

            if (_itensDeGrade.ContainsKey(grupoGrade))
                return _itensDeGrade[grupoGrade];

            var itensDaGrade = Itens.Where(item => item.GrupoGrade == grupoGrade && !(item.Produto.Tipo == "A") && item.Quantidade.QuantidadeUnica > 0).ToArray();

            _itensDeGrade.Add(grupoGrade, itensDaGrade);

            return itensDaGrade;
        }
        
        public IReadOnlyList<ModeloPolitica> Politicas => Array.AsReadOnly(_politicas);

        public bool Gerado => _status == "2";

        /// <summary>
        /// Counts lines, not units: three lines of 10 units each give 3.
        /// </summary>
        public decimal QuantidadeDeItens => Itens.Count;

        /// <summary>
        /// The ??= computes the value on first read and stores it, so later reads skip the sum.
        /// </summary>
        public decimal QuantidadeTotal => _quantidadeTotal ??= CalcularQuantidadeTotal();
        
        /// <summary>
        /// Sums each line's calculated quantity and rounds to the Quantidade field's decimal
        /// places.
        /// </summary>
        private decimal CalcularQuantidadeTotal()
        {
            var quantidadeTotal = _itens.Sum(i => i.QuantidadeCalculada);
            return Arredondar(quantidadeTotal, CamposEnum.Quantidade);
        }

        /// <summary>
        /// Somente itens de grade tem um grupo de grades.
        /// </summary>
        public decimal QuantidadeCalculada(string grupoGrade)
        {
            // Unlike ObterItensDeGrade, this sum includes every line of the group, whatever its
            // product type or quantity, and is cached per group. A null group name throws from the
            // dictionary lookup.
            if (_quantidadeGrade.TryGetValue(grupoGrade, out var valor))
                return valor;
            
            valor = Itens.Where(item => item.GrupoGrade == grupoGrade).Sum(item => item.QuantidadeCalculada); 
            _quantidadeGrade[grupoGrade] = valor;
            
            return valor;
        }

        /// <summary>
        /// Outside grade V3 this is the item's own table price. For grade V3 it is the plain
        /// average over the group's lines, not weighted by quantity: lines at 10 and 20 give 15. It
        /// falls back to the item's own price when no line of this order shares the group. The
        /// result is not cached.
        /// </summary>
        public decimal PrecoTabelaMedioDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.ProdutoPrecoTabela;
            }

            var itensDaGrade = Itens.Where(item => item.GrupoGrade == itemPedido.GrupoGrade).ToList();
            
            if (itensDaGrade.None())
                return itemPedido.ProdutoPrecoTabela;

            var precoTabelaMedio = itensDaGrade.Sum(i => i.ProdutoPrecoTabela) / itensDaGrade.Count;

            return precoTabelaMedio;
        }

        /// <summary>
        /// Outside grade V3 this is the item's net price. For grade V3 it is the quantity-weighted
        /// average net price of the group, rounded to PrecoLiquido places and cached per group.
        /// Example: 2 units at 10 and 3 at 20 give (20 + 60) / 5 = 16. An empty group, or one with
        /// zero total quantity, returns 0 without caching.
        /// </summary>
        public decimal PrecoLiquidoMedioDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PrecoLiquidoCalculado;
            }

            if (_precoTabelaGradeV3.TryGetValue(itemPedido.GrupoGrade, out var valor))
                return valor;

            var itensDaGrade = Itens.Where(item => item.GrupoGrade == itemPedido.GrupoGrade).ToList();

            if (itensDaGrade.None())
                return 0;

            // Checked before dividing, since a zero total quantity would throw
            // DivideByZeroException.
            if (itensDaGrade.Sum(item => item.QuantidadeCalculada) == 0)
                return 0;

            var totalLiquidoEmProdutos = itensDaGrade.Sum(item => item.PrecoLiquidoCalculado * item.QuantidadeCalculada);
            valor = Arredondar(totalLiquidoEmProdutos / itensDaGrade.Sum(item => item.QuantidadeCalculada), CamposEnum.PrecoLiquido);
            _precoTabelaGradeV3[itemPedido.GrupoGrade] = valor;

            return valor;
        }

        public decimal ValorTotal => _valorTotal ??= CalcularValorTotal();

        private decimal CalcularValorTotal()
        {
            // Freight is added once at order level, and a null freight counts as 0. The sum is
            // rounded to TotalDoPedido places.
            decimal total = _itens.Sum(i => i.Subtotal) + ValorFrete.GetValueOrDefault();
            return Arredondar(total, CamposEnum.TotalDoPedido);
        }

        public decimal TotalSaldoFlex => _totalSaldoFlex ??= CalcularTotalSaldoFlex();

        private decimal CalcularTotalSaldoFlex()
        {
            decimal total = _itens.Sum(i => i.SaldoFlex);
            return Arredondar(total, CamposEnum.TotalSaldoFlex);
        }
        
        /// <summary>
        /// Further memo fields; each one backs the property of the matching name and is filled on
        /// first read.
        /// </summary>
        private decimal? _totalEmProdutos;
        private decimal? _valorTotalDeIpi;
        private decimal? _valorTotalDeSt;
        private decimal? _totalDeImpostos;
        private decimal? _pesoBrutoTotal;
        private decimal? _precoMedioPorTotalDeQuilo;
        private decimal? _descontoMedioDoPedido;
        private readonly Dictionary<int, decimal> _saldoFlexDoItem = new();
        private RentabilidadeEnum? _rentabilidade;
        private string _totalSaldoFlexFormatado;
        private string _valorTotalFormatado;
        private string _valorTotalFormatadoSemMoeda;
        private string _quantidadeTotalFormatada;
        private string _quantidadeDeItensFormatada;
        private string _totalEmProdutosFormatado;
        private string _pesoBrutoTotalFormatado;
        private string _precoMedioPorTotalDeQuiloFormatado;

        /// <summary>
        /// Often first read inside the constructor while the freight is split. In that case it is
        /// computed over the items as passed in, before their unit freight is set, and that value
        /// stays memoized for the instance.
        /// </summary>
        public decimal TotalEmProdutos => _totalEmProdutos ??= CalcularTotalEmProdutos();

        private decimal CalcularTotalEmProdutos()
        {
            // The null-conditional makes an order built with the parameterless constructor report
            // 0 here.
            var total = _itens?.Sum(item => item.TotalEmProdutos) ?? 0;
            return Arredondar(total, CamposEnum.TotalDoPedidoEmProdutos);
        }

        /// <summary>
        /// Summed without rounding, unlike the totals above.
        /// </summary>
        private decimal ValorTotalDeIpi => _valorTotalDeIpi ??= CalcularValorTotalDeIpi();

        private decimal CalcularValorTotalDeIpi()
        {
            return Itens.Sum(x => x.ValorTotalDeIpi);
        }

        private decimal ValorTotalDeSt => _valorTotalDeSt ??= CalcularValorTotalDeSt();
        
        private decimal CalcularValorTotalDeSt()
        {
            return Itens.Sum(x => x.ValorTotalDeSt);
        }
        
        /// <summary>
        /// IPI plus ST, each summed over the lines without rounding.
        /// </summary>
        public decimal TotalDeImpostos => _totalDeImpostos ??= CalcularTotalDeImpostos(ValorTotalDeIpi, ValorTotalDeSt);

        private decimal CalcularTotalDeImpostos(decimal valorTotalDeIpi, decimal valorTotalDeSt)
        {
            return valorTotalDeIpi + valorTotalDeSt;
        }

        public decimal? PesoBrutoTotal => _pesoBrutoTotal ??= CalcularPesoBrutoTotal();

        private decimal? CalcularPesoBrutoTotal()
        {
            // Lines without a gross weight are skipped. With none at all the sum is 0, not null.
            return Itens
                .Where(i => i.PesoBrutoTotal != null)
                .Sum(i => i.PesoBrutoTotal.Value);
        }

        public decimal PrecoMedioPorTotalDeQuilo => _precoMedioPorTotalDeQuilo ??= CalcularPrecoMedioPorTotalDeQuilo();

        /// <summary>
        /// Divides the subtotal of lines whose product has a gross weight by the order's total
        /// gross weight. Example: subtotals of 500 over 25 kg give 20 per kilo. A zero weight gives
        /// 0 instead of dividing.
        /// </summary>
        private decimal CalcularPrecoMedioPorTotalDeQuilo()
        {
            var total = _itens
                .Where(item => item.ProdutoPesoBruto != null)
                .Sum(item => item.Subtotal);

            if (!PesoBrutoTotal.HasValue)
                return 0;

            if (PesoBrutoTotal.Value == 0)
                return 0;

            return total / PesoBrutoTotal.Value;
        }

        public decimal DescontoMedioDoPedido => _descontoMedioDoPedido ??= CalcularDescontoMedioDoPedido();

        /// <summary>
        /// Average discount as a percentage of the table value, weighted by quantity. Example:
        /// table total 200 and net total 180 give 100 - 18000 / 200 = 10. A table total of 0, which
        /// includes an empty order, returns 0.
        /// </summary>
        private decimal CalcularDescontoMedioDoPedido()
        {
            var totalLiquidoEmProdutos = Itens.Sum(item => item.PrecoLiquidoCalculado * item.QuantidadeCalculada);
            var totalDeTabelaEmProdutos = Itens.Sum(item => item.ProdutoPrecoTabela * item.QuantidadeCalculada);
            
            if (totalDeTabelaEmProdutos == 0)
                return 0;
            
            return 100 - ((totalLiquidoEmProdutos * 100) / totalDeTabelaEmProdutos);
        }

        /// <summary>
        /// The order of assignments matters. ValorFrete and the decimal-places flag must be set
        /// before ObterItensAtualizadosComValorFreteUnitario, since the freight split reads both.
        /// Null policy, tag and item arrays become empty ones.
        /// </summary>
        public ModeloPedido(int id, ModeloCliente cliente, ModeloItemPedido[] itens, 
            ModeloPolitica[] politicas, int condicaoPagamentoId, int criadorId,
            ModeloRepresentada representada, int empresaId, decimal? valorFrete, 
            int[] idsDasTags, bool temAcessoAoBetaDeCasasDecimais, string status, 
            ModeloEndereco enderecoEntrega, int transportadoraId, ModeloConfiguracaoRentabilidade configuracaoRentabilidade = null)
        {
            Id = id;
            _politicas = politicas?.OrderBy(politica => politica.Ordem).ToArray() ?? Array.Empty<ModeloPolitica>();
            Cliente = cliente;
            CondicaoPagamentoId = condicaoPagamentoId;
            CriadorId = criadorId;
            Representada = representada;
            EmpresaId = empresaId;
            ValorFrete = valorFrete;
            IdsDasTags = idsDasTags ?? Array.Empty<int>();
            _temAcessoAoBetaDeCasasDecimais = temAcessoAoBetaDeCasasDecimais;
            _status = status;
            _itens = itens ?? Array.Empty<ModeloItemPedido>();
            // Replaces the items with copies carrying their share of the freight. This runs on
            // every rebuild, so any change to freight or items is reflected in each unit freight.
            _itens = ObterItensAtualizadosComValorFreteUnitario();
            EnderecoEntrega = enderecoEntrega;
            TransportadoraId = transportadoraId;
            ConfiguracaoRentabilidade = configuracaoRentabilidade;
        }

        /// <summary>
        /// Writes into a shallow copy of _itens, so the caller's array, which other orders may
        /// share, keeps its freight values.
        /// </summary>
        private ModeloItemPedido[] ObterItensAtualizadosComValorFreteUnitario()
        {
            var itensAtualizados = _itens.Clone() as ModeloItemPedido[];

            for (var i = 0; i < _itens.Length; i++)
            {
                var itemPedido = _itens[i];
                var valorFreteUnitario = ObterValorFreteUnitarioDoItem(itemPedido);
                itensAtualizados[i] = itemPedido.AlterarValorFreteUnitario(valorFreteUnitario);
            }

            return itensAtualizados;
        }

        /// <summary>
        /// Spreads the order freight by each line's share of the product total, per unit. Example:
        /// a line with 300 of a 1000 product total, freight 50 and quantity 6 gets 300 / 1000 * 50
        /// / 6 = 2.5. A zero quantity, a zero product total or no freight gives 0. The result is
        /// rounded to ValorFreteUnitario places.
        /// </summary>
        private decimal ObterValorFreteUnitarioDoItem(ModeloItemPedido item)
        {
            if (item.QuantidadeCalculada == 0)
                return 0;

            if (TotalEmProdutos == 0)
                return 0;

            if (!ValorFrete.HasValue)
                return 0;

            var valor = item.TotalEmProdutos / TotalEmProdutos * ValorFrete.Value / item.QuantidadeCalculada;
            var valorEmCasasDecimais = Arredondar(valor, CamposEnum.ValorFreteUnitario);

            return valorEmCasasDecimais;
        }

        /// <summary>
        /// Returns null when no item has the id, unlike ObterItemEIndicePorId and
        /// ObterItemPorProdutoId, which throw.
        /// </summary>
        public ModeloItemPedido ObterItemPorId(int id) => _itens.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Rounds half away from zero to the field's configured places. Example: 2.345 at 2 places
        /// gives 2.35, and -2.345 gives -2.35.
        /// </summary>
        private decimal Arredondar(decimal valor, CamposEnum campo)
        {
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(campo, tevePermissao:_temAcessoAoBetaDeCasasDecimais);
            return Math.Round(valor, configuracoesDoCampo.CasasDecimais, MidpointRounding.AwayFromZero);
        }

        public bool ItemExisteNoPedido(int itemId) => _itens.Any(item => item.Id == itemId);

        /// <summary>
        /// For grade V3 this sums the gross weight of the group's lines from ObterItensDeGrade,
        /// skipping lines without one. It returns null when no line has a weight. Example: weights
        /// 2, null and 3 give 5.
        /// </summary>
        public decimal? PesoBrutoTotalDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PesoBrutoTotal;
            }
            
            var itensDoGrupoDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade) ?? new List<ModeloItemPedido>();

            if (itensDoGrupoDeGrade.Any(item => item.PesoBrutoTotal != null))
            {
                return itensDoGrupoDeGrade
                    .Where(item => item.PesoBrutoTotal != null)
                    .Sum(item => item.PesoBrutoTotal.Value);
            }

            return null;
        }

        /// <summary>
        /// For grade V3 the subtotal covers the whole group as filtered by ObterItensDeGrade, so
        /// every line of a group reports the same value.
        /// </summary>
        public decimal SubtotalDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.Subtotal;
            }
            
            var itensDoGrupoDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade) ?? new List<ModeloItemPedido>();

            return itensDoGrupoDeGrade.Sum(item => item.Subtotal);
        }
        
        /// <summary>
        /// Uses the same grouping rule as SubtotalDoItem, applied to the calculated quantity.
        /// </summary>
        public decimal QuantidadeCalculadaDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.QuantidadeCalculada;
            }
            
            var itensDoGrupoDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade) ?? new List<ModeloItemPedido>();

            return itensDoGrupoDeGrade.Sum(item => item.QuantidadeCalculada);
        }
        
        /// <summary>
        /// Cached per item id, grade V3 lines included. For those lines the value is the group's
        /// total flex balance, so every line of a group caches the same sum under its own id.
        /// </summary>
        public decimal SaldoFlexDoItem(ModeloItemPedido itemPedido)
        {
            if (_saldoFlexDoItem.TryGetValue(itemPedido.Id, out var valor))
                return valor;
                        
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                _saldoFlexDoItem[itemPedido.Id] = itemPedido.SaldoFlex;
                return itemPedido.SaldoFlex;
            }
            
            var itensDoGrupoDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade) ?? new List<ModeloItemPedido>();

            valor = itensDoGrupoDeGrade.Sum(item => item.SaldoFlex);
            _saldoFlexDoItem[itemPedido.Id] = valor;
            
            return valor;
        }

        /// <summary>
        /// For grade V3 this adds up the net unit prices of the group's lines without weighting by
        /// quantity: lines at 10 and 12 give 22. PrecoLiquidoMedioDoItem gives the weighted average
        /// instead.
        /// </summary>
        public decimal PrecoLiquidoCalculadoDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PrecoLiquidoCalculado;
            }
            
            var itensDoGrupoDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade) ?? new List<ModeloItemPedido>();
            
            return itensDoGrupoDeGrade.Sum(item => item.PrecoLiquidoCalculado);
        }
        
        public RentabilidadeEnum Rentabilidade => _rentabilidade ??= CalcularRentabilidadeDoPedido();

        /// <summary>
        /// No configuration, or a type other than the two handled, gives Indefinida.
        /// </summary>
        private RentabilidadeEnum CalcularRentabilidadeDoPedido()
        {
            return ConfiguracaoRentabilidade?.Tipo switch
            {
                TipoRentabilidadeEnum.PorPrecoMinimo => ObterRentabilidadePorPrecoMinimo(),

                TipoRentabilidadeEnum.PorDesconto => ObterRentabilidadePorDesconto(),

                _ => RentabilidadeEnum.Indefinida
            };
        }

        /// <summary>
        /// Compares the net value with the minimum-price value as a percentage margin, where higher
        /// is better. Lines whose minimum price is 0 are left out of the net sum. Example: 10 units
        /// at 110 against a minimum of 100 give 1100 * 100 / 1000 - 100 = 10; with FaixaOtimo 15
        /// and FaixaBom 8 that is Bom. Either sum being 0 gives Indefinida.
        /// </summary>
        private RentabilidadeEnum ObterRentabilidadePorPrecoMinimo()
        {
            var soma = Itens.Sum(x => x.PrecoMinimo != 0 ? x.PrecoLiquidoCalculado * x.QuantidadeCalculada : 0);
            var somaPrecoMinimo = Itens.Sum(x => x.PrecoMinimo * x.QuantidadeCalculada);

            if (soma == 0 || somaPrecoMinimo == 0)
                return RentabilidadeEnum.Indefinida;

            var retorno = soma * 100.0m / somaPrecoMinimo - 100.0m;

            if (retorno >= ConfiguracaoRentabilidade.FaixaOtimo)
                return RentabilidadeEnum.Otimo;

            if (retorno >= ConfiguracaoRentabilidade.FaixaBom)
                return RentabilidadeEnum.Bom;

            if (retorno >= ConfiguracaoRentabilidade.FaixaRegular)
                return RentabilidadeEnum.Regular;

            return RentabilidadeEnum.Ruim;
        }

        /// <summary>
        /// Measures the discount from the table price, where lower is better, so the bands are
        /// checked with &lt;=. Lines with seller discounts or surcharges are valued from the table
        /// price with all their discounts summed by DescontoEntity; other lines use their net
        /// price. Example: with FaixaOtimo 5, FaixaBom 10 and FaixaRegular 15, a discount of 8 is
        /// Bom and one of 20 is Ruim.
        /// </summary>
        private RentabilidadeEnum ObterRentabilidadePorDesconto()
        {
            var soma = Itens.Sum(x =>
            {
                if (x.DescontosEAcrescimosDoVendedor.Any())
                {
                    var descontoEntity = new DescontoEntity();
                    var percentuaisDeDesconto = x.ObterTodosOsDescontos();
                    var percentualDeDesconto = descontoEntity.SomarPercentuaisDeDesconto(percentuaisDeDesconto);
                    return descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(x.ProdutoPrecoTabela, percentualDeDesconto) * x.QuantidadeCalculada;
                }

                return x.PrecoLiquidoCalculado * x.QuantidadeCalculada;
            });

            var somaPrecoTabela = Itens.Sum(x => x.ProdutoPrecoTabela * x.QuantidadeCalculada);

            if (soma == 0 || somaPrecoTabela == 0)
                return RentabilidadeEnum.Indefinida;

            var retorno = ObterPercentualDeDesconto.Executar(soma, somaPrecoTabela);

            if (retorno <= ConfiguracaoRentabilidade.FaixaOtimo)
                return RentabilidadeEnum.Otimo;

            if (retorno <= ConfiguracaoRentabilidade.FaixaBom)
                return RentabilidadeEnum.Bom;

            if (retorno <= ConfiguracaoRentabilidade.FaixaRegular)
                return RentabilidadeEnum.Regular;

            return RentabilidadeEnum.Ruim;
        }

        /// <summary>
        /// Static, so one count is shared by every order in the process. Each read returns the
        /// current value and then decrements it, giving -1, -2, -3 and so on.
        /// </summary>
        private static int _proximoIdParaNovosItens = -1;
        public static int ProximoIdParaNovosItens => _proximoIdParaNovosItens--;
        /// <summary>
        /// An id of 0, or an id not present in this order, adds a new item, and an unknown non-zero
        /// id is kept as the new item's id. Any other id rebuilds the existing item. Both paths
        /// reprocess policies and return the item as found in the new order.
        /// </summary>
        public (ModeloPedido modeloPedido, ModeloItemPedido itemPedido) AdicionarOuAtualizarItem(int itemId, ModeloProduto produto, int produtoId, 
            ModeloTabelaPreco tabelaPreco, decimal cotacaoMoeda, Quantidade quantidade, 
            decimal[] descontosVendedor, Desconto[] descontosDePromocao,
            Desconto[] descontosDePolitica, 
            string moeda, decimal? precoFinal, decimal? ipi, string tipoIpi, bool possuiSaldoFlex, 
            string informacoesAdicionais, int? ordem, decimal? precoMinimo, bool temAcessoAoRecursoConfiguracaoST, decimal? valorProdutoST, int? produtoGradeSnapshotID, string grupoGrade, string produtoAgregadorCodigo, string produtoAgregadorNome, IConfiguracaoIcmsSt configuracaoIcmsSt = null, string clienteSuframa = null,
            int? categoriaId = null)
        {
            if ((itemId == 0) || (_itens.Any(i => i.Id == itemId) == false))
            {
                return AdicionarItem(itemId, produto, tabelaPreco, cotacaoMoeda, quantidade,
                    descontosVendedor, descontosDePromocao,
                    descontosDePolitica, 
                    moeda, precoFinal, ipi, tipoIpi, possuiSaldoFlex, informacoesAdicionais, ordem, precoMinimo,
                    temAcessoAoRecursoConfiguracaoST, valorProdutoST, produtoGradeSnapshotID, grupoGrade, produtoAgregadorCodigo, produtoAgregadorNome, 
                    configuracaoIcmsSt, clienteSuframa, categoriaId);
            }

            return AtualizarItem(itemId, tabelaPreco, cotacaoMoeda, quantidade, 
                descontosVendedor, descontosDePromocao,
                descontosDePolitica, 
                moeda, precoFinal, ipi, tipoIpi, possuiSaldoFlex, informacoesAdicionais, ordem, precoMinimo,
                temAcessoAoRecursoConfiguracaoST, valorProdutoST, produtoGradeSnapshotID, grupoGrade, configuracaoIcmsSt, clienteSuframa, categoriaId);
        }

        /// <summary>
        /// Rebuilds the item from the arguments, keeping only the product and the aggregator code
        /// and name from the old item. Suggestions start empty until ProcessarPoliticas adds them.
        /// The unit freight passed is 0 because the new order's constructor computes it again.
        /// </summary>
        private (ModeloPedido modeloPedido, ModeloItemPedido itemPedido) AtualizarItem(int itemId,
            ModeloTabelaPreco tabelaPreco, decimal cotacaoMoeda, Quantidade quantidade,
            decimal[] descontosVendedor, Desconto[] descontosDePromocao, Desconto[] descontosDePolitica,
            string moeda, decimal? precoFinal, decimal? ipi, string tipoIpi, bool possuiSaldoFlex, string informacoesAdicionais,
            int? ordem, decimal? precoMinimo, bool temAcessoAoRecursoConfiguracaoST, decimal? valorProdutoST, int? produtoGradeSnapshotID, string grupoGrade, IConfiguracaoIcmsSt configuracaoIcmsSt, string clienteSuframa, int? categoriaId)
        {
            var valorFreteUnitario = 0m;
            // The caller has already checked that the id exists; ObterItemEIndicePorId would throw
            // otherwise.
            var item = ObterItemEIndicePorId(itemId);
            var indice = item.indice;
            var itemAtualizado = item.itemPedido;
            
            itemAtualizado = new ModeloItemPedido(itemId, Id, itemAtualizado.Produto, tabelaPreco, cotacaoMoeda, quantidade, 
                descontosVendedor, descontosDePromocao, descontosDePolitica, Array.Empty<Desconto>(), 
                moeda, precoFinal, ipi.GetValueOrDefault(), tipoIpi, valorFreteUnitario, possuiSaldoFlex, 
                informacoesAdicionais, ordem, precoMinimo, _temAcessoAoBetaDeCasasDecimais, 
                temAcessoAoRecursoConfiguracaoST, valorProdutoST, produtoGradeSnapshotID, grupoGrade, ConfiguracaoRentabilidade,
                itemAtualizado.ProdutoAgregadorCodigo, itemAtualizado.ProdutoAgregadorNome,
                configuracaoIcmsSt: configuracaoIcmsSt, clienteSuframa: clienteSuframa,
                categoriaId: categoriaId);

            // Writes into a shallow copy, so this order's items stay as they were.
            var itensAtualizados = _itens.Clone() as ModeloItemPedido[];
            itensAtualizados[indice] = itemAtualizado;

            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            // Reprocessing recomputes the policy discounts against the updated item. Through the
            // snapshot in ProcessarPoliticas, the given applied values are kept for rules that are
            // still met.
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);
            
            var itemAtualizadoComAlteracoesDePolitica = pedidoAtualizado.ObterItemPorId(itemId);
            return (pedidoAtualizado, itemAtualizadoComAlteracoesDePolitica);
        }

        /// <summary>
        /// Adds without checking whether the id already exists; an id of 0 is replaced with the
        /// next negative id.
        /// </summary>
        public (ModeloPedido modeloPedido, ModeloItemPedido itemPedido) AdicionarItem(int itemId, ModeloProduto produto,
            ModeloTabelaPreco tabelaPreco, decimal cotacaoMoeda, Quantidade quantidade,
            decimal[] descontosVendedor, Desconto[] descontosDePromocao, Desconto[] descontosDePolitica, 
            string moeda, decimal? precoFinal, decimal? ipi, string tipoIpi, bool possuiSaldoFlex, string informacoesAdicionais,
            int? ordem, decimal? precoMinimo, bool temAcessoAoRecursoConfiguracaoST, decimal? valorProdutoST, int? produtoGradeSnapshotID, string grupoGrade, string produtoAgregadorCodigo, string produtoAgregadorNome, IConfiguracaoIcmsSt configuracaoIcmsSt = null, string clienteSuframa = null, 
            int? categoriaId = null)
        {
            var valorFreteUnitario = 0m;
            
            if (itemId == 0)
                itemId = ProximoIdParaNovosItens;

            // A missing order position goes after the highest existing one, with null positions
            // counted as 0: positions 1, 3 and null give 4. The first item of an empty order gets
            // 1.
            if ((ordem == null) && _itens.Any())
            {
                ordem = _itens.Max(item => item.Ordem.GetValueOrDefault()) + 1;
            }
            else if (ordem == null)
            {
                ordem = 1;
            }

            // Built the same way as in AtualizarItem, but with the product and the aggregator code
            // and name taken from the arguments.
            var itemAtualizado = new ModeloItemPedido(itemId, Id, produto, tabelaPreco, cotacaoMoeda, quantidade, 
                    descontosVendedor, descontosDePromocao, descontosDePolitica, Array.Empty<Desconto>(), 
                    moeda, precoFinal, ipi.GetValueOrDefault(), tipoIpi, valorFreteUnitario, possuiSaldoFlex, 
                    informacoesAdicionais, ordem, precoMinimo, _temAcessoAoBetaDeCasasDecimais, 
                    temAcessoAoRecursoConfiguracaoST, valorProdutoST, produtoGradeSnapshotID, grupoGrade, ConfiguracaoRentabilidade,
                    produtoAgregadorCodigo,
                    produtoAgregadorNome,
                    configuracaoIcmsSt:configuracaoIcmsSt, clienteSuframa: clienteSuframa,
                    categoriaId: categoriaId);

            // The new item goes last in the array.
            var itensAtualizados = _itens.Concat(new[] {itemAtualizado}).ToArray();

            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);
            
            // The item is read back from the processed order, so it carries the policy discounts
            // and suggestions of this pass.
            var itemAtualizadoComAlteracoesDePolitica = pedidoAtualizado.ObterItemPorId(itemId);
            return (pedidoAtualizado, itemAtualizadoComAlteracoesDePolitica);
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarQuantidadeDoItem(int itemId, Quantidade quantidade)
        {
            // This and the single-item changes below delegate to AlterarItem, so they throw for an
            // unknown id and reprocess policies.
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarQuantidade(quantidade));
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarPrecoTabelaDoItem(int itemId, ModeloTabelaPreco modeloTabelaPreco)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarTabelaPreco(modeloTabelaPreco));
        }
        
        public (ModeloPedido, ModeloItemPedido) SubstituirAcrescimosDoVendedorDoItem(int itemId, decimal[] acrescimosVendedor)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.SubstituirAcrescimosDoVendedor(acrescimosVendedor));
        }
        
        public (ModeloPedido, ModeloItemPedido) SubstituirDescontosDoVendedorDoItem(int itemId, decimal[] descontosVendedor)
        {
            // Calls SubstituirAcrescimosEDescontosDoVendedor on the item, while the bulk
            // SubstituirDescontosDoVendedorEmLote calls SubstituirDescontosDoVendedor.
            return AlterarItem(itemId, itemPedido => itemPedido.SubstituirAcrescimosEDescontosDoVendedor(descontosVendedor));
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarDescontosDePromocaoDoItem(int itemId, Desconto[] descontosDePromocao)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarDescontosDePromocao(descontosDePromocao));
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarCotacaoDoItem(int itemId, decimal cotacao)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarCotacao(cotacao));
        }        
        
        public (ModeloPedido, ModeloItemPedido) AlterarPrecoFinalDoItem(int itemId, decimal precoFinal)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarPrecoFinal(precoFinal));
        }   
        
        private (ModeloPedido, ModeloItemPedido) AlterarInformacoesAdicionaisDoItem(int itemId, string informacoesAdicionais)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarInformacoesAdicionais(informacoesAdicionais));
        }

        /// <summary>
        /// Grade V3 items change the whole group through the private overload. The returned item is
        /// the caller's copy with the new text, not the instance stored in the new order. Other
        /// items go through AlterarItem.
        /// </summary>
        public (ModeloPedido, ModeloItemPedido) AlterarInformacoesAdicionaisDoItem(ModeloItemPedido itemPedido, string informacoesAdicionais)
        {
            if (itemPedido.Produto.VersaoGrade == VersaoGrade.GradeV3)
            {
                var pedido = AlterarInformacoesAdicionaisDoItem(itemPedido.GrupoGrade, informacoesAdicionais);
                itemPedido = itemPedido with {InformacoesAdicionais = informacoesAdicionais};
                return (pedido, itemPedido);
            }

            return AlterarInformacoesAdicionaisDoItem(itemPedido.Id, informacoesAdicionais);
        }

        /// <summary>
        /// The new order keeps the chosen delivery address. Policies are not reprocessed on this
        /// path.
        /// </summary>
        private ModeloPedido AlterarInformacoesAdicionaisDoItem(string grupoGrade, string informacoesAdicionais)
        {
            // Itens.ToArray gives a fresh array, so writing into it leaves this order's items
            // unchanged; the grade overloads below use the same pattern.
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarInformacoesAdicionais(informacoesAdicionais);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        /// <summary>
        /// Replaces the item's policy discounts and reprocesses. ProcessarPoliticas then strips
        /// them and reapplies only the rules whose filters are still met, reusing each given value
        /// through the rule-and-item key. A given discount whose rule is not met is dropped.
        /// </summary>
        public (ModeloPedido, ModeloItemPedido) AlterarDescontosDePolitica(int itemId, Desconto[] descontos)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarDescontosDePolitica(descontos));
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarAliquotaSTDoItem(int itemId, decimal aliquotaST)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarAliquotaST(aliquotaST));
        }
        
        /// <summary>
        /// Finds the item, applies the change and rebuilds the order through
        /// AlterarItemNoModeloDoPedido. CallerMemberName records which public method made the call,
        /// for the error log.
        /// </summary>
        private (ModeloPedido, ModeloItemPedido) AlterarItem(int itemId, Func<ModeloItemPedido, ModeloItemPedido> alteracaoASerRealizada, [CallerMemberName] string metodoChamado = null)
        {
            var item = ObterItemEIndicePorId(itemId);
            var indice = item.indice;
            var itemPedido = item.itemPedido;

            // On a negative index it logs the item id, product code, order id, logged-in company,
            // calling method and item count, then throws ItemInexistenteNoPedidoException.
            if (NaoEncontrouItemNoPedido(indice))
            {
                var exception = new ItemInexistenteNoPedidoException($"Erro ao obter item: ItemId: {itemId}, PedidoId:{Id}");

                DevLogGateway.LogarErro(exception, new Dictionary<string, string>
                {
                    { "ItemId", $"{itemId}"},
                    { "Cod. Produto", itemPedido?.ProdutoCodigo ?? ""},
                    { "PedidoId", $"{Id}"},
                    { "Empresa logada", $"{Sessao.sessao.EmpresaLogada.ID}"},
                    { "Metodo Chamado", metodoChamado},
                    { "Numero de itens", $"{_itens.Length}"}
                });
                throw exception;
            }
            
            var itemAtualizado = alteracaoASerRealizada.Invoke(itemPedido);

            return AlterarItemNoModeloDoPedido(indice, itemAtualizado);
        }

        private static bool NaoEncontrouItemNoPedido(int indice)
        {
            return indice < 0;
        }

        /// <summary>
        /// Copies the array, swaps one slot and reprocesses policies. The returned item is looked
        /// up by id in the processed order, so it includes this pass's policy changes.
        /// </summary>
        internal (ModeloPedido, ModeloItemPedido) AlterarItemNoModeloDoPedido(int indice, ModeloItemPedido itemPedido)
        {
            // Clone makes a shallow copy of the array, so this order's item slots are not
            // overwritten.
            var itensAtualizados = _itens.Clone() as ModeloItemPedido[];
            itensAtualizados[indice] = itemPedido;
            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);
            return (pedidoAtualizado, pedidoAtualizado.ObterItemPorId(itemPedido.Id));
        }
        
        /// <summary>
        /// Takes a whole new item array as given and reprocesses policies.
        /// </summary>
        internal ModeloPedido AlterarItensNoModeloDoPedido(ModeloItemPedido[] itens)
        {
            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);
            return pedidoAtualizado;
        }
        
        internal (int indice, ModeloItemPedido itemPedido) ObterItemEIndicePorId(int itemId)
        {
            // First throws InvalidOperationException when no item has the id; IndexOf then finds
            // the position using the item's default equality.
            var itemPedido = _itens.First(item => item.Id == itemId);
            var itemPedidoIndice = Array.IndexOf(_itens, itemPedido);
            return (itemPedidoIndice, itemPedido);
        }

        /// <summary>
        /// Throws InvalidOperationException when no item has the product; with several matches, the
        /// first wins.
        /// </summary>
        public ModeloItemPedido ObterItemPorProdutoId(int produtoId) => _itens.First(i => i.ProdutoId == produtoId);

        public ModeloPedido RemoverItem(int itemId)
        {
            // Removes every item with the id. An unknown id still yields a new, reprocessed order
            // with the same items.
            var itens = _itens.Where(item => item.Id != itemId).ToArray();

            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);

            return pedidoAtualizado;
        }
        
        public ModeloPedido RemoverItens(ModeloItemPedido itemPedido)
        {
            // Grade V3 removes every line of the item's grade group; other items are removed by
            // id. This check reads the item's VersaoGrade, while most other methods read
            // Produto.VersaoGrade.
            var itens = itemPedido.VersaoGrade != VersaoGrade.GradeV3 
                ? _itens.Where(item => item.Id != itemPedido.Id).ToArray() 
                : _itens.Where(item => item.GrupoGrade != itemPedido.GrupoGrade).ToArray();

            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);

            return pedidoAtualizado;
        }

        /// <summary>
        /// Changes the applied value of an editable rule on every item that carries it. A rule
        /// found in no policy, or one that is not editable, leaves the order as is. Each matching
        /// item goes through AlterarItem, which reprocesses all policies, and the snapshot in
        /// ProcessarPoliticas keeps the new value.
        /// </summary>
        public ModeloPedido AlterarDescontoDePoliticaEmLote(int regraId, decimal descontoAplicado)
        {
            var regra = Politicas.SelectMany(p => p.Regras).FirstOrDefault(r => r.RegraId == regraId);

            if (regra.RegraId != regraId || !regra.Editavel)
                return this;
            
            DescontoDePolitica.Make(regra.DescontoMaximo, descontoAplicado);

            var pedido = this;
            // Iterates this order's items while each change is applied to the latest order. Item
            // ids stay the same across rebuilds, so the lookups still match.
            foreach (var item in Itens)
            {
                var regraDoDescontoDePolitica = item.DescontosDePolitica.FirstOrDefault(d => d.RegraId == regraId);
                if (regraDoDescontoDePolitica.RegraId == regraId)
                {
                    (pedido, _) = pedido.AlterarDescontosDePolitica(item.Id, regraId, descontoAplicado);
                }
            }

            return pedido;
        }
        
        /// <summary>
        /// Changes one rule's applied value on one item, sharing AlterarItem's lookup and
        /// reprocessing.
        /// </summary>
        private (ModeloPedido, ModeloItemPedido) AlterarDescontosDePolitica(int itemId, int regraId, decimal descontoAplicado)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AlterarDescontosDePolitica(regraId, descontoAplicado));
        }
        
        public (ModeloPedido, ModeloItemPedido) AdicionarAcrescimosOuDescontosDoVendedorDoItem(int itemId, decimal[] descontosVendedor)
        {
            return AlterarItem(itemId, itemPedido => itemPedido.AdicionarAcrescimosOuDescontosDoVendedor(descontosVendedor));
        }
        
        /// <summary>
        /// Lines with a manually set price are left unchanged. None of the bulk methods below
        /// reprocess policies.
        /// </summary>
        public ModeloPedido AdicionarAcrescimosOuDescontosDoVendedorEmLote(decimal[] acrescimosOuDescontosVendedor)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                if(!itensAtualizados[i].TevePrecoAlteradoManualmente)
                    itensAtualizados[i] = itensAtualizados[i].AdicionarAcrescimosOuDescontosDoVendedor(acrescimosOuDescontosVendedor);
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        public ModeloPedido SubstituirAcrescimosDoVendedorEmLote(decimal[] acrescimosVendedor)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                if(!itensAtualizados[i].TevePrecoAlteradoManualmente)
                    itensAtualizados[i] = itensAtualizados[i].SubstituirAcrescimosDoVendedor(acrescimosVendedor);
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public ModeloPedido SubstituirDescontosDoVendedorEmLote(decimal[] descontosVendedor)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                if(!itensAtualizados[i].TevePrecoAlteradoManualmente)
                    itensAtualizados[i] = itensAtualizados[i].SubstituirDescontosDoVendedor(descontosVendedor);
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        /// <summary>
        /// The items are rewritten in a copy, so the current order's items stay as they were. IPI
        /// is set to 0 for Suframa clients and to the product's IPI otherwise.
        /// </summary>
        public ModeloPedido AlterarCliente(ModeloCliente cliente)
        {
            var itensAtualizados = Itens.ToArray();

            for (int i = 0; i < itensAtualizados.Length; i++)
            {
                var item = itensAtualizados[i];
                // The with expression copies the item record and changes only the IPI, leaving the
                // original item in this order.
                itensAtualizados[i] = item with {_ipi = cliente.PossuiSuframa ? 0 : item.Produto.Ipi.GetValueOrDefault(0)};
            }

            // Tags are reloaded for the new client from the local tag store, because
            // ObterPedidoParaPolitica passes the order's tags to the filters.
            var idsDasTags = VinculoDeTagDeClientesGatewaySQLiteFactory.Make().ObterTagsDoCliente(cliente.Id).Select(t => t.TagId).ToArray();
            // The client's own address becomes the delivery address.
            var alterarCliente = new ModeloPedido(Id, cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, idsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, cliente.Endereco, TransportadoraId, ConfiguracaoRentabilidade);
            // Processed on the new order, so ObterPedidoParaPolitica and the rebuild take the new
            // tags and address from it rather than from this instance.
            return alterarCliente.ProcessarPoliticas(alterarCliente);
        }

        /// <summary>
        /// Changes to the delivery address, represented company and carrier rebuild the order
        /// without reprocessing policies.
        /// </summary>
        public ModeloPedido AlterarEnderecoDeEntrega(ModeloEndereco endereco)
        {
            return new ModeloPedido(Id, Cliente, _itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, endereco, TransportadoraId, ConfiguracaoRentabilidade);            
        }

        public ModeloPedido AlterarRepresentada(ModeloRepresentada representada)
        {
            return new ModeloPedido(Id, Cliente, _itens, _politicas, CondicaoPagamentoId, CriadorId, representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public ModeloPedido AlterarCondicaoPagamento(int condicaoPagamentoId)
        {
            var pedidoAtualizado = new ModeloPedido(Id, Cliente, _itens, _politicas, condicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            // Called on this instance. That works because both ObterPedidoParaPolitica and the
            // rebuild take the payment condition from the order passed in.
            return ProcessarPoliticas(pedidoAtualizado);
        }

        public ModeloPedido AlterarVendedor(int criadorId)
        {
            var pedidoAtualizado = new ModeloPedido(Id, Cliente, _itens, _politicas, CondicaoPagamentoId, criadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            // Called on the new order because ObterPedidoParaPolitica and the rebuild take
            // CriadorId from the instance, not from the argument.
            return pedidoAtualizado.ProcessarPoliticas(pedidoAtualizado);
        }
        
        public ModeloPedido AlterarTransportadora(int transportadoraId)
        {
            return new ModeloPedido(Id, Cliente, _itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, transportadoraId, ConfiguracaoRentabilidade);            
        }

        public ModeloPedido AlterarValorDoFrete(decimal? valorFrete)
        {
            // The constructor spreads the new freight over the items. Policies are not
            // reprocessed, even though the order view given to the filters carries ValorFrete.
            return new ModeloPedido(Id, Cliente, _itens, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, valorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        public (ModeloPedido, ModeloItemPedido) AlterarPrecoTabelaDoItem(ModeloItemPedido itemPedido, ModeloTabelaPreco modeloTabelaPreco)
        {
            // For grade V3 the whole group gets the new table price without reprocessing. The
            // returned item is the caller's copy with the new table and with both the final price
            // and the original table price cleared.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarPrecoTabelaDoItem(itemPedido.Id, modeloTabelaPreco);
            }

            var pedido = AlterarPrecoTabelaDoItem(itemPedido.GrupoGrade, modeloTabelaPreco);
            itemPedido = itemPedido with {TabelaPreco = modeloTabelaPreco, _precoFinal = null, _produtoPrecoTabelaOriginal = null};
            return (pedido, itemPedido);
        }
        
        private ModeloPedido AlterarPrecoTabelaDoItem(string grupoGrade, ModeloTabelaPreco modeloTabelaPreco)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarTabelaPreco(modeloTabelaPreco);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        public (ModeloPedido, ModeloItemPedido) AlterarDescontosDoVendedorDoItem(ModeloItemPedido itemPedido, decimal[] descontos)
        {
            // For grade V3 the discounts are written straight into each group line's
            // _descontosVendedor with a with expression rather than through an item method, and
            // policies are not reprocessed.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return SubstituirDescontosDoVendedorDoItem(itemPedido.Id, descontos);
            }

            var pedido = AlterarDescontosDoVendedorDoItem(itemPedido.GrupoGrade, descontos);
            itemPedido = itemPedido with {_descontosVendedor = descontos};
            return (pedido, itemPedido);
        }
        
        private ModeloPedido AlterarDescontosDoVendedorDoItem(string grupoGrade, decimal[] descontos)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido with {_descontosVendedor = descontos};
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarAliquotaSTDoItem(ModeloItemPedido itemPedido, decimal aliquotaST)
        {
            // Grade V3 changes every line of the group through AlterarAliquotaST and returns the
            // caller's item with the new rate.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarAliquotaSTDoItem(itemPedido.Id, aliquotaST);
            }

            var pedido = AlterarAliquotaSTDoItem(itemPedido.GrupoGrade, aliquotaST);
            itemPedido = itemPedido with {_aliquotaProdutoST = aliquotaST};
            return (pedido, itemPedido);
        }
        
        private ModeloPedido AlterarAliquotaSTDoItem(string grupoGrade, decimal aliquotaST)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarAliquotaST(aliquotaST);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        public (ModeloPedido, ModeloItemPedido) AlterarDescontosDePoliticaDoItem(ModeloItemPedido itemPedido, Desconto[] descontos)
        {
            // For grade V3 the discounts are set on every group line and kept exactly as given,
            // since policies are not reprocessed on this path.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarDescontosDePolitica(itemPedido.Id, descontos);
            }
            
            var pedido = AlterarDescontosDePoliticaDoItem(itemPedido.GrupoGrade, descontos);
            itemPedido = itemPedido with {_descontosDePolitica = descontos};
            return (pedido, itemPedido);            
        }
        
        private ModeloPedido AlterarDescontosDePoliticaDoItem(string grupoGrade, Desconto[] descontos)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarDescontosDePolitica(descontos);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarDescontosDePromocaoDoItem(ModeloItemPedido itemPedido, Desconto[] descontos)
        {
            // For grade V3 the promotion discounts are set on every line of the group without
            // reprocessing policies.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarDescontosDePromocaoDoItem(itemPedido.Id, descontos);
            }
            
            var pedido = AlterarDescontosDePromocaoDoItem(itemPedido.GrupoGrade, descontos);
            itemPedido = itemPedido with {_descontosDePromocao = descontos};
            return (pedido, itemPedido);            
        }
        
        private ModeloPedido AlterarDescontosDePromocaoDoItem(string grupoGrade, Desconto[] descontos)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarDescontosDePromocao(descontos);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarPrecoFinalDoItem(ModeloItemPedido itemPedido, decimal precoFinal)
        {
            // For grade V3 the returned item takes the final price stored on the first group line
            // of the new order, so it reflects what AlterarPrecoFinal kept rather than the raw
            // argument.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarPrecoFinalDoItem(itemPedido.Id, precoFinal);
            }
            
            var pedido = AlterarPrecoFinalDoItem(itemPedido.GrupoGrade, precoFinal);
            var itemGrade = pedido.Itens.FirstOrDefault(item => item.GrupoGrade == itemPedido.GrupoGrade);
            itemPedido = itemPedido with {_precoFinal = itemGrade.PrecoFinal};
            return (pedido, itemPedido);
        }
        
        private ModeloPedido AlterarPrecoFinalDoItem(string grupoGrade, decimal precoFinal)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarPrecoFinal(precoFinal);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }
        
        public (ModeloPedido, ModeloItemPedido) AlterarCotacaoDoItem(ModeloItemPedido itemPedido, decimal cotacao)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return AlterarCotacaoDoItem(itemPedido.Id, cotacao);
            }

            var pedido = AlterarCotacaoDoItem(itemPedido.GrupoGrade, cotacao);
            itemPedido = itemPedido with {_cotacaoMoeda = cotacao};
            return (pedido, itemPedido);
        }
        
        private ModeloPedido AlterarCotacaoDoItem(string grupoGrade, decimal cotacao)
        {
            var itensAtualizados = Itens.ToArray();

            for (var i = 0; i < itensAtualizados.Length; i++)
            {
                var itemPedido = itensAtualizados[i];
                if (itemPedido.GrupoGrade == grupoGrade)
                {
                    itensAtualizados[i] = itemPedido.AlterarCotacao(cotacao);
                }
            }

            return new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, 
                CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, 
                EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        public ModeloPedido AdicionarItemAoModelo(ModeloItemPedido modeloItemPedido)
        {
            // Appends the item exactly as given, with no id or position assigned, then
            // reprocesses.
            var itensAtualizados = _itens.Concat(new[] {modeloItemPedido}).ToArray();
            var pedidoAtualizado = new ModeloPedido(Id, Cliente, itensAtualizados, _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            pedidoAtualizado = ProcessarPoliticas(pedidoAtualizado);
            return pedidoAtualizado;
        }
        
        /// <summary>
        /// Formatted values are memoized like the totals they format.
        /// </summary>
        public string TotalSaldoFlexFormatado => _totalSaldoFlexFormatado ??= FormatarTotalSaldoFlex(TotalSaldoFlex);
        
        private string FormatarTotalSaldoFlex(decimal totalSaldoFlex)
        {
            return ApresentarValorMonetarioComMoeda.Executar(totalSaldoFlex);
        }

        public string ValorTotalFormatado => _valorTotalFormatado ??= FormatarValorTotal(ValorTotal);
        
        private string FormatarValorTotal(decimal valorTotal)
        {
            return ApresentarValorMonetarioComMoeda.Executar(valorTotal);
        }

        public string ValorTotalFormatadoSemMoeda => _valorTotalFormatadoSemMoeda ??= FormatarValorTotalSemMoeda(ValorTotal);

        private string FormatarValorTotalSemMoeda(decimal valorTotal)
        {
            return ApresentarValorMonetario.Executar(valorTotal);
        }

        public string QuantidadeTotalFormatada => _quantidadeTotalFormatada ??= FormatarQuantidadeTotal(QuantidadeTotal);

        private string FormatarQuantidadeTotal(decimal quantidadeTotal)
        {
            return CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeTotal);
        }
        
        public string QuantidadeDeItensFormatada => _quantidadeDeItensFormatada ??= FormatarQuantidadeDeItens(QuantidadeDeItens);

        private string FormatarQuantidadeDeItens(decimal quantidadeDeItens)
        {
            return CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeDeItens);
        }

        public string TotalEmProdutosFormatado => _totalEmProdutosFormatado ??= FormatarTotalEmProdutos(TotalEmProdutos);

        private string FormatarTotalEmProdutos(decimal totalEmProdutos)
        {
            return ApresentarValorMonetarioComMoeda.Executar(totalEmProdutos);
        }

        public string PesoBrutoTotalFormatado => _pesoBrutoTotalFormatado ??= FormatarPesoBrutoTotal(PesoBrutoTotal);

        private string FormatarPesoBrutoTotal(decimal? pesoBrutoTotal)
        {
            // Three decimal places followed by "Kg".
            return Formatacao.NumeroDecimal(pesoBrutoTotal, 3)
                   + "Kg";
        }

        public string PrecoMedioPorTotalDeQuiloFormatado => _precoMedioPorTotalDeQuiloFormatado ??= FormatarPrecoMedioPorTotalDeQuilo(PrecoMedioPorTotalDeQuilo);

        private string FormatarPrecoMedioPorTotalDeQuilo(decimal precoMedioPorTotalDeQuiloFormatado)
        {
            return ApresentarValorMonetarioComMoeda.Executar(precoMedioPorTotalDeQuiloFormatado);
        }
        
        public string QuantidadeFormatadaDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.QuantidadeFormatada;
            }

            var quantidadeCalculadaDoItem = QuantidadeCalculadaDoItem(itemPedido);
            
            return CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeCalculadaDoItem);
        }

        /// <summary>
        /// Keyed by item id, so grade V3 lines of one group cache the same group subtotal under
        /// different ids.
        /// </summary>
        private readonly Dictionary<int, string> _cacheSubtotalDoItemComMoeda = new();

        public string SubtotalDoItemComMoeda(ModeloItemPedido itemPedido)
        {
            if (_cacheSubtotalDoItemComMoeda.TryGetValue(itemPedido.Id, out var resultCached))
                return resultCached;

            var subtotal = SubtotalDoItem(itemPedido);
            var result = CamposDoItemDoPedido.TotalDoItem.ApresentarComMoeda(subtotal);
            _cacheSubtotalDoItemComMoeda[itemPedido.Id] = result;
            
            return result;
        }
        
        public string PesoBrutoTotalFormatadoDoItem(ModeloItemPedido itemPedido)
        {
            // Grade V3 uses the group's weight, and a null or zero weight gives an empty string.
            // Lines with flex balance show only the weight; other lines get the "Subtotal peso:"
            // prefix.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PesoBrutoTotalFormatado;
            }

            var pesoBrutoTotal = PesoBrutoTotalDoItem(itemPedido);

            if (pesoBrutoTotal is null or 0)
                return string.Empty;
            
            var pesoBrutoArredondado = PesoBrutoArredondado(pesoBrutoTotal);

            if (itemPedido.PossuiSaldoFlex)
                return $"{pesoBrutoArredondado}Kg";

            return $"Subtotal peso: {pesoBrutoArredondado}Kg";
        }

        private string PesoBrutoArredondado(decimal? pesoBrutoTotal)
        {
            // "N3" formats with three places and the current culture's separators; for example
            // 1234.5 becomes 1,234.500 under en-US.
            return pesoBrutoTotal.Value.ToString("N" + 3);
        }

        public string PrecoMedioPorQuiloFormatadoComMoedaDoItem(ModeloItemPedido itemPedido)
        {
            // Grade V3 divides the group subtotal by the group weight. No weight gives an empty
            // string, and a zero weight shows 0.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PrecoMedioPorQuiloFormatadoComMoeda;
            }

            var pesoBrutoTotalDoItem = PesoBrutoTotalDoItem(itemPedido);

            if (!pesoBrutoTotalDoItem.HasValue)
                return string.Empty;
            
            var subtotal = SubtotalDoItem(itemPedido);
            var precoPorQuilo = CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(
                pesoBrutoTotalDoItem > 0
                    ? subtotal / pesoBrutoTotalDoItem
                    : 0,
                itemPedido.Moeda);
            return precoPorQuilo;
        }

        public string SaldoFlexFormatadoDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.SaldoFlexFormatado;
            }

            var saldoFlex = SaldoFlexDoItem(itemPedido);
            // Grade V3 shows the group's flex balance with the TotalSaldoFlex decimal places.
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.TotalSaldoFlex, tevePermissao:_temAcessoAoBetaDeCasasDecimais);
            
            return ApresentarValorMonetarioComMoeda.Executar(saldoFlex, casasDecimais:configuracoesDoCampo.CasasDecimais);            
        }

        public string PrecoLiquidoFormatadoComMoedaDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PrecoLiquidoFormatadoComMoeda;
            }
            
            var precoLiquidoCalculadoDoItem = PrecoLiquidoCalculadoDoItem(itemPedido);
            // The decimal places come from the TotalSaldoFlex field configuration, not from
            // PrecoLiquido.
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.TotalSaldoFlex, tevePermissao:_temAcessoAoBetaDeCasasDecimais);
            
            return ApresentarValorMonetarioComMoeda.Executar(precoLiquidoCalculadoDoItem, casasDecimais:configuracoesDoCampo.CasasDecimais);            
        }

        public string PrecoLiquidoCalculadoFormatadoDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.PrecoLiquidoFormatado;
            }

            var precoLiquidoCalculadoDoItem = PrecoLiquidoCalculadoDoItem(itemPedido);

            return CamposDoItemDoPedido.PrecoLiquido.Apresentar(precoLiquidoCalculadoDoItem);
        }
        
        public string PrecoLiquidoMedioFormatadoDoItem(ModeloItemPedido itemPedido)
        {
            // No grade branch is needed here: PrecoLiquidoMedioDoItem already returns the item's
            // own net price outside grade V3.
            var precoLiquidoMedio = PrecoLiquidoMedioDoItem(itemPedido);

            return CamposDoItemDoPedido.PrecoLiquido.Apresentar(precoLiquidoMedio);
        }
        
        public string PrecoLiquidoMedioFormatadoComMoedaDoItem(ModeloItemPedido itemPedido)
        {
            var precoLiquidoMedio = PrecoLiquidoMedioDoItem(itemPedido);

            return CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(precoLiquidoMedio, itemPedido.Moeda);
        }
        
        public string QuantidadeComDescricaoDoItem(ModeloItemPedido itemPedido)
        {
            // Grade V3 shows the group quantity after the "Qtde: " label.
            if (itemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
            {
                return itemPedido.QuantidadeComDescricao;
            }

            var quantidadeCalculadaDoItem = QuantidadeCalculadaDoItem(itemPedido);
            var quantidadeApresentada = CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeCalculadaDoItem);

            return "Qtde: " + quantidadeApresentada;
        }

        /// <summary>
        /// Effective ST rate of an item. With neither an ST configuration nor a product ST rate it
        /// is 0, and products of a type other than "A" return their own rate. For type "A" it is
        /// derived from the group lines given by ObterItensDeGrade, which leaves out type "A"
        /// lines: base = product total plus IPI, ST = group subtotal minus base, and rate = 100 *
        /// ST / base.
        /// </summary>
        private decimal AliquotaStDoItem(ModeloItemPedido itemPedido)
        {
            if (itemPedido.ConfiguracaoIcmsSt == null && itemPedido.Produto.AliquotaSt == null)
                return 0;

            if (itemPedido.Produto.Tipo != "A")
                return itemPedido.AliquotaST;

            var itensDeGrade = ObterItensDeGrade(itemPedido.GrupoGrade);

            // Holds the group's product total; the next line holds its subtotal, and both feed the
            // base and the ST value below.
            var valorTotalDeIpi = itensDeGrade.Sum(item => item.TotalEmProdutos);

            var valorTotalDeSt = itensDeGrade.Sum(item => item.Subtotal);

            decimal baseCalculoSt;
            
            // With TipoIpi "V" the IPI is a per-unit value added line by line. Otherwise it is the
            // first group line's percentage applied to the whole product total. Example: a product
            // total of 1000 at 10% gives a base of 1100, and a subtotal of 1232 then gives 100 *
            // 132 / 1100 = 12.
            if (itemPedido.TipoIpi == "V")
            {
                // Sums per-unit IPI times quantity over the group: 50 units at 2 each add 100.
                var quantidadeTotalDoGrupoDeGrade = itensDeGrade.Sum(item => item.Produto.Ipi.GetValueOrDefault() * item.QuantidadeCalculada);

                baseCalculoSt = valorTotalDeIpi + quantidadeTotalDoGrupoDeGrade;
            }
            else
            {
                // Takes only the first group line's IPI; an empty group gives 0.
                var ipi = itensDeGrade.FirstOrDefault()?.Produto.Ipi;
                var aliquotaIpiDoGrupoDeGrade = ipi.GetValueOrDefault() / 100;
                
                baseCalculoSt = valorTotalDeIpi * (1 + aliquotaIpiDoGrupoDeGrade);
            }
            
            var valorStGeral = valorTotalDeSt - baseCalculoSt;

            // A base of 0 or below gives 0 instead of dividing.
            return baseCalculoSt > 0
                ? 100 * valorStGeral / baseCalculoSt
                : 0;
        }

        public string AliquotaStFormatadoDoItem(ModeloItemPedido itemPedido)
        {
            // Same early exit as AliquotaStDoItem, returning the text "0".
            if (itemPedido.ConfiguracaoIcmsSt == null && itemPedido.Produto.AliquotaSt == null)
                return "0";

            var aliquotaStDoItem = AliquotaStDoItem(itemPedido);
            
            return CamposDoProduto.St.Apresentar(aliquotaStDoItem);
        }

        public string TributacoesFormatadasDoItem(ModeloItemPedido itemPedido)
        {
            // Joins ST and IPI for display. ST appears only when positive and IPI only when
            // non-zero. TipoIpi "P" formats IPI as a percentage and any other value formats it as
            // money. With both present the text reads "<ST> ST + <IPI> IPI".
            var aliquotaSt = AliquotaStDoItem(itemPedido);
            var aliquotaIpi = itemPedido.Ipi;
            
            var stFormatado = aliquotaSt > 0
                ? $"{CamposDoProduto.St.ApresentarComSimbolo(aliquotaSt)} ST"
                : string.Empty;
            
            if (aliquotaIpi == 0)
                return stFormatado;
            
            var ipiFormatado = itemPedido.TipoIpi == "P"
                ? $"{CamposDoProduto.AliquotaIpi.ApresentarComSimbolo(aliquotaIpi)} IPI"
                : $"{CamposDoProduto.ValorIpi.ApresentarComMoeda(aliquotaIpi)} IPI";

            if (string.IsNullOrWhiteSpace(stFormatado))
                return ipiFormatado;

            return $"{stFormatado} + {ipiFormatado}";
        }
    }
}
