/*
 * Re-derives the commercial-policy discounts and discount suggestions of an immutable order after
 * a change. ProcessarPoliticas snapshots the policy discounts already on the items, keyed by rule
 * and item, and strips them from every item. It then runs each policy through
 * ProcessarPoliticaESugestoes, and each pass starts from the order the previous pass produced.
 * Each pass wraps the order and its items in lightweight IPedido and IItemPedido adapters for the
 * rule filters to evaluate. Rules whose filter is met become applied discounts, reusing any value
 * the rule already had on that item. Rules not met but suggestible become suggestions, and
 * AplicarDescontoDePoliticasESugestoes writes both into a new ModeloPedido.
 */
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Modelo.ItemPedido;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Filtros;
using Core.Produtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Modelo
{
    public partial record ModeloPedido
    {
        /// <summary>
        /// Adapter that shows a ModeloItemPedido to rule filters through IItemPedido.
        /// ObterItemParaProcessarPoliticasNoModelo creates a new one for every rule and item, so
        /// AlterarRegra on one adapter is never seen by the filter of another rule in the same
        /// pass.
        /// </summary>
        private class ItemPedidoParaProcessarPoliticaNoModelo : IItemPedido
        {           
            /// <summary>
            /// Only the product is taken here. Every other property starts at its default, and the
            /// object initializer in ObterItemParaProcessarPoliticasNoModelo fills the ones the
            /// filters read.
            /// </summary>
            public ItemPedidoParaProcessarPoliticaNoModelo(IProduto produto)
            {
                Produto = produto;
                ID = 0;
                Quantidade = 0;
                Descontos = null;
                TotalSaldoFlex = null;
                PrecoFinal = 0;
                PrecoMinimo = null;
                CotacaoMoeda = 0;
                ProdutoCodigo = null;
                ProdutoNome = null;
                ProdutoPrecoTabela = 0;
                ProdutoIPI = null;
                ST = null;
                ConfiguracaoICMSSTID = null;
                ProdutoNcmId = null;
                ProdutoTipoIPI = null;
                ProdutoMoeda = null;
                ProdutoAgregadorId = null;
                QuantidadeGradeString = null;
                PedidoID = 0;
                ProdutoID = 0;
                TabelaPrecoID = 0;
                EmpresaID = 0;
                RegrasItemPedidoPolitica = null;
                RegrasItemPedidoPromocao = null;
                RegrasDePolitica = null;
                DescontosDePromocoes = null;
                DescontosDePoliticas = null;
                CategoriaId = null;
                ProdutoPesoBruto = null;
                ProdutoMultiplo = null;
                ProdutoAltura = null;
                ProdutoLargura = null;
                ProdutoComprimento = null;
                ProdutoPesoDimensoesUnitario = null;
                Pedido = null;
                ValorFreteUnitario = null;
                GradeString = null;
                DescontosString = null;
                InformacoesAdicionais = null;
                Excluido = false;
                ProdutoComissao = null;
                ProdutoUnidade = null;
                ProdutoGradeSnapshotID = null;
                GrupoGrades = null;
            }
            
            public int ID { get; set; }            
            public decimal Quantidade { get; set; }
            public List<decimal> Descontos { get; set; }
            public decimal? TotalSaldoFlex { get; set; }
            public decimal PrecoFinal { get; set; }
            public decimal? PrecoMinimo { get; set; }
            public decimal CotacaoMoeda { get; set; }
            public string ProdutoCodigo { get; set; }
            public string ProdutoNome { get; set; }
            public decimal ProdutoPrecoTabela { get; set; }
            public decimal? ProdutoIPI { get; set; }
            public decimal? ST { get; set; }
            public int? ConfiguracaoICMSSTID { get; set; }
            public int? ProdutoNcmId { get; set; }
            public string ProdutoTipoIPI { get; set; }
            public string ProdutoMoeda { get; set; }
            public int? ProdutoAgregadorId { get; set; }
            public string QuantidadeGradeString { get; set; }
            public int PedidoID { get; set; }
            public int ProdutoID { get; set; }
            public int TabelaPrecoID { get; set; }
            public int EmpresaID { get; set; }
            public IEnumerable<IRegraItemPedido> RegrasItemPedidoPolitica { get; set; }
            public IEnumerable<IRegraItemPedido> RegrasItemPedidoPromocao { get; set; }
            public List<Desconto> RegrasDePolitica { get; set; }
            public IEnumerable<decimal> DescontosDePromocoes { get; }
            public IEnumerable<decimal> DescontosDePoliticas { get; }
            public int? CategoriaId { get; set; }
            public decimal? ProdutoPesoBruto { get; set; }
            public decimal? ProdutoMultiplo { get; set; }
            public decimal? ProdutoAltura { get; set; }
            public decimal? ProdutoLargura { get; set; }
            public decimal? ProdutoComprimento { get; set; }
            public bool? ProdutoPesoDimensoesUnitario { get; set; }
            public IPedido Pedido { get; set; }
            /// <summary>
            /// Get-only, so the product given to the constructor cannot be replaced. It carries the
            /// item's aggregator id, category, gross weight and grade version; its other fields are
            /// empty, zero or null.
            /// </summary>
            public IProduto Produto { get; }
            public decimal? ValorFreteUnitario { get; set; }
            public string GrupoGrades { get; set; }

            public IItemPedido Clone()
            {
                throw new NotImplementedException();
            }

            public bool ProdutoPossuiPesoEDimensoesUnitarias()
            {
                throw new NotImplementedException();
            }

            public string GradeString { get; set; }
            public string DescontosString { get; set; }
            public string InformacoesAdicionais { get; set; }
            public bool Excluido { get; set; }
            public decimal? ProdutoComissao { get; set; }
            public string ProdutoUnidade { get; set; }
            /// <summary>
            /// Replaces a rule in place when one with the same RegraId exists, keeping its
            /// position, and appends it otherwise. Example: with rules [1, 2], a rule with RegraId
            /// 2 gives [1, 2'] and one with RegraId 3 gives [1, 2, 3]. RegrasDePolitica must be
            /// non-null; the builder ensures this by copying the item's policy discounts into it.
            /// </summary>
            public void AlterarRegra(Desconto regra)
            {
                if (RegrasDePolitica.Any(r => r.RegraId == regra.RegraId))
                {
                    // Only the first rule with that RegraId is replaced; later entries with the
                    // same id stay in the list.
                    var regraOriginal = RegrasDePolitica.FirstOrDefault(r => r.RegraId == regra.RegraId);
                    var indice = RegrasDePolitica.IndexOf(regraOriginal);
                    RegrasDePolitica.RemoveAt(indice);
                    RegrasDePolitica.Insert(indice, regra);
                    return;
                }

                // Appending goes through Concat and ToList, so RegrasDePolitica becomes a new list
                // rather than growing the current one.
                RegrasDePolitica = RegrasDePolitica.Concat(new[] { regra }).ToList();
            }

            /// <summary>
            /// Ids of zero or below count as new. That covers both 0 and the negative ids handed
            /// out by ModeloPedido.ProximoIdParaNovosItens.
            /// </summary>
            public bool IsNovoRegistro()
            {
                return ID <= 0;
            }

            public int? ProdutoGradeSnapshotID { get; set; }
        }
        
        /// <summary>
        /// IPedido view of the order for rule filters. ObterPedidoParaPolitica sets only the client
        /// data, payment condition, creator, tags, freight and items; all other members keep their
        /// defaults. Being a struct, it is copied on every assignment, including when it is boxed
        /// into an item's Pedido property.
        /// </summary>
        private struct ModeloPedidoPolitica : IPedido
        {
            public int ID { get; }
            public int EmpresaID { get; }
            public int? ConfiguracaoRentabilidadeID { get; }
            public int? Rentabilidade { get; set; }
            public int RepresentadaID { get; }
            public int ClienteID { get; set; }
            public ICliente Cliente { get; set; }
            public string ClienteTipoPessoa { get; set; }
            public List<IItemPedido> Itens { get; set; }
            public int? StatusB2B { get; }
            public int? Origem { get; set; }
            public bool Resumido { get; }
            public decimal Total { get; set; }
            public int? TipoPedidoId { get; }
            public int CondicaoPagamentoID { get; set; }
            public string Status { get; }
            public int Numero { get; }
            public DateTime DataEmissao { get; }
            public string CondicaoPagamento { get; set; }
            public string ClienteEstado { get; set; }
            public int CriadorID { get; set; }
            public bool Gerado { get; }
            public decimal TotalEmProdutos { get; }
            public List<int> PoliticaPedido { get; set; }
            public List<PoliticaDeDescontoStruct> PoliticasDoPedido { get; }
            public decimal? TotalSaldoFlex { get; set; }
            public IPedido Clone()
            {
                throw new NotImplementedException();
            }

            public IPedido CloneIgnorandoItens()
            {
                throw new NotImplementedException();
            }

            public void AdicionarItemSemGravarNoBancoDeDados(IItemPedido itemPedido)
            {
                throw new NotImplementedException();
            }

            public void RemoverItemSemGravarNoBancoDeDados(IItemPedido item)
            {
                throw new NotImplementedException();
            }

            public int? EnderecoEntregaId { get; }
            public string EnderecoEntregaNumero { get; }
            public string EnderecoEntregaEndereco { get; }
            public string EnderecoEntregaComplemento { get; }
            public string EnderecoEntregaEstado { get; }
            public string EnderecoEntregaCep { get; }
            public string EnderecoEntregaCidade { get; }
            public string EnderecoEntregaBairro { get; }
            public string ClienteRazaoSocial { get; set; }
            public string ClienteNomeFantasia { get; set; }
            public string ClienteCNPJ { get; set; }
            public decimal? ValorFrete { get; set; }
            public string Rastreamento { get; set; }
            public List<int> IdsDasTags { get; set; }
        }

        /// <summary>
        /// Works on the order passed in, yet ObterPedidoParaPolitica and
        /// AplicarDescontoDePoliticasESugestoes still read creator, tags, freight, delivery
        /// address, policies and other fields from this instance. Callers that change one of those
        /// fields therefore call it on the new order, as AlterarVendedor and AlterarCliente do.
        /// </summary>
        internal ModeloPedido ProcessarPoliticas(ModeloPedido pedido)
        {
            // An order without items is returned as is: no discounts are stripped and the cache is
            // not touched.
            if (pedido.Itens.Any() == false)
                return pedido;
            
            // The snapshot must be taken before stripping. RemoverDescontosDePoliticas empties
            // every item's policy discounts, and the applied values would otherwise be lost.
            var descontosAntigos = pedido.DescontosPoliticas();
            pedido = pedido.RemoverDescontosDePoliticas();

            // The cache entry named CalculadoraDeDesconto is cleared before and after the passes.
            // Nothing cached under that key while the items are being rewritten then outlives this
            // call, and nothing from before is reused.
            Cached.Clear("CalculadoraDeDesconto");
            // Policies run in the order of Politicas, which the constructor sorts by Ordem. Each
            // pass appends to what earlier passes left, so a later policy's filters see items that
            // already carry the earlier policies' applied rules.
            foreach (var politica in pedido.Politicas)
            {
                pedido = ProcessarPoliticaESugestoes(descontosAntigos, pedido, politica);
            }
            Cached.Clear("CalculadoraDeDesconto");
            
            return pedido;
        }

        /// <summary>
        /// Maps "RegraId_ItemId" to the policy discount currently on each item of this order. When
        /// a key repeats, the later discount wins. Example: item 7 carrying rule 3 at 4% gives the
        /// entry "3_7" pointing to that discount.
        /// </summary>
        private Dictionary<string, Desconto> DescontosPoliticas()
        {
            var descontosPoliticas = new Dictionary<string, Desconto>();
            
            foreach (var item in _itens)
            {
                foreach (var desconto in item.DescontosDePolitica)
                {
                    var chave = ObterChaveDescontosPoliticas(desconto, item);
                    if (!descontosPoliticas.ContainsKey(chave))
                        descontosPoliticas.Add(ObterChaveDescontosPoliticas(desconto, item), desconto);
                    else
                        descontosPoliticas[chave] = desconto;
                }
            }
            
            return descontosPoliticas;
        }
        
        /// <summary>
        /// Key shared by the snapshot and the lookup in ProcessarPoliticaESugestoes. It pairs a
        /// rule with an item id, so the same rule on two items stays apart. Example: rule 3 on item
        /// 7 gives "3_7".
        /// </summary>
        private string ObterChaveDescontosPoliticas(Desconto desconto, ModeloItemPedido itemPedido) => $"{desconto.RegraId}_{itemPedido.Id}";

        /// <summary>
        /// Builds a new order with the same data whose items carry no policy discounts, so the
        /// policies can be applied again from nothing.
        /// </summary>
        private ModeloPedido RemoverDescontosDePoliticas()
        {
            var itensTratados = RemoverDescontosDePoliticasDosItens(_itens);
            return new ModeloPedido(Id, Cliente, itensTratados.ToArray(), 
                _politicas, CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, 
                _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
        }

        private IEnumerable<ModeloItemPedido> RemoverDescontosDePoliticasDosItens(ModeloItemPedido[] itens)
        {
            foreach (var item in itens)
            {
                // Lazy: each item is rewritten only when the caller's ToArray enumerates the
                // sequence.
                yield return item.AlterarDescontosDePolitica(Array.Empty<Desconto>()); 
            }
        }

        /// <summary>
        /// Runs one policy over every item. descontosDosItens collects the rules applied to each
        /// item, keyed by the item; regrasSugeriveis collects suggestions, keyed by item id. Rules
        /// are evaluated in their order within the policy, and both collections are merged into a
        /// new order only at the end.
        /// </summary>
        private ModeloPedido ProcessarPoliticaESugestoes(Dictionary<string, Desconto> descontosAntigos, 
            ModeloPedido pedido, 
            ModeloPolitica politica)
        {
            var descontosDosItens = new Dictionary<ModeloItemPedido, List<Desconto>>();
            var regrasSugeriveis = new Dictionary<int, List<Desconto>>();
            
            // The order view is built once per pass from the items as they were at its start, so
            // rules applied during this pass do not show up in it.
            var pedidoParaFiltro = ObterPedidoParaPolitica(pedido._itens, pedido);
            var politicasAplicadas = new Dictionary<int, decimal>();
            
            foreach (var regra in politica.Regras)
            {
                // FiltrarItens yields a fresh adapter for every rule and item, together with the
                // item it came from.
                foreach (var (itemPedidoNoPolitica, itensPedido) in FiltrarItens(regra, pedido._itens))
                {
                    // Assigning the struct boxes a copy. This copy is taken after
                    // ObterPedidoParaPolitica filled Itens, so the filter sees the whole order's
                    // items.
                    itemPedidoNoPolitica.Pedido = pedidoParaFiltro;

                    // Every item that reaches a filter gets a suggestion list, even an empty one.
                    // RemoverDescontoSugeridoQuandoAplicado and the suggestion check below index
                    // this list directly.
                    if (!regrasSugeriveis.ContainsKey(itensPedido.Id))
                        regrasSugeriveis.Add(itensPedido.Id, new List<Desconto>());
                    
                    var filtroAvaliado = regra.Filtro.Avaliar(itemPedidoNoPolitica);

                    if (filtroAvaliado.Satisfeito)
                    {
                        // The applied value defaults to the rule's suggested discount. If this
                        // rule was on this item before the strip, its earlier applied value is
                        // reused. Example: rule 3 suggests 5% and item 7 had it at 3%; the key
                        // "3_7" is found and 3% is applied again. This is how a value set through
                        // AlterarDescontoDePoliticaEmLote survives reprocessing.
                        var descontoAplicado = regra.DescontoSugerido;
                        var descontoAnterior = ObterChaveDescontosPoliticas(regra, itensPedido);
                        if (descontosAntigos.ContainsKey(descontoAnterior))
                            descontoAplicado = descontosAntigos[descontoAnterior].DescontoAplicado;
                        
                        if (!descontosDosItens.TryGetValue(itensPedido, out _))
                            descontosDosItens[itensPedido] = new List<Desconto>();

                        var regraAplicada = regra.AlterarDescontoAplicado(descontoAplicado);
                        itemPedidoNoPolitica.AlterarRegra(regraAplicada);
                        descontosDosItens[itensPedido].Add(regraAplicada);

                        if (!politicasAplicadas.ContainsKey(regra.PoliticaId))
                            politicasAplicadas.Add(regra.PoliticaId, regra.DescontoSugerido);

                        // A rule applied now drops any suggestion of the same rule made earlier in
                        // this pass for this item.
                        RemoverDescontoSugeridoQuandoAplicado(regrasSugeriveis, itensPedido, regra);
                    }
                    else
                    {
                        filtroAvaliado.DefinirSugestao(itensPedido);
                        
                        if (filtroAvaliado.Sugerivel)
                        {
                            // A suggestion is added only when the rule offers more than the
                            // largest suggested discount among rules already applied to this item
                            // in this pass, or more than 0 if none were applied. Example: with an
                            // applied rule suggesting 5%, an unmet rule offering 8% is suggested
                            // and one offering 4% is not.
                            var descontoMaximoAplicado = ObterDescontoMaximoDaPolitica(descontosDosItens, itensPedido);
                            if (regra.DescontoSugerido > descontoMaximoAplicado)
                            {
                                // Keeps at most one suggestion per RegraId for each item.
                                if (regrasSugeriveis[itensPedido.Id].Any(sugestao => sugestao.RegraId == regra.RegraId) == false)
                                {
                                    regrasSugeriveis[itensPedido.Id].Add(regra);
                                }
                            }
                        }
                    }
                }
            }

            return AplicarDescontoDePoliticasESugestoes(pedido, descontosDosItens, regrasSugeriveis);
        }

        /// <summary>
        /// Removes only the first suggestion with the rule's RegraId. The item's list must exist;
        /// the pass creates it before any filter runs.
        /// </summary>
        private static void RemoverDescontoSugeridoQuandoAplicado(Dictionary<int, List<Desconto>> sugestaoDosItens, ModeloItemPedido itemPedido, Desconto regra)
        {
            var index = sugestaoDosItens[itemPedido.Id].FindIndex((sugestao) => sugestao.RegraId == regra.RegraId);
            if (index >= 0)
                sugestaoDosItens[itemPedido.Id].RemoveAt(index);
        }

        /// <summary>
        /// Compares the DescontoSugerido of the applied rules, not their DescontoAplicado, and
        /// returns 0 when the item has no applied rules. A list that is present is never empty,
        /// because it is created only just before a rule is added to it.
        /// </summary>
        private static decimal ObterDescontoMaximoDaPolitica(Dictionary<ModeloItemPedido, List<Desconto>> descontosDosItens, ModeloItemPedido itemPedido)
        {
            if (!descontosDosItens.ContainsKey(itemPedido))
                return 0;

            return descontosDosItens[itemPedido].Max(item => item.DescontoSugerido);
        }

        /// <summary>
        /// Skips items that carry promotion discounts unless the rule is AplicavelAPromocoes.
        /// Example: an item with a promotion is evaluated only by rules that allow promotions.
        /// </summary>
        private IEnumerable<(ItemPedidoParaProcessarPoliticaNoModelo, ModeloItemPedido)> FiltrarItens(Desconto regra, ModeloItemPedido[] itens)
        {
            var indice = 0;
            while (indice < itens.Length)
            {
                var itemPedido = itens[indice];

                if (regra.AplicavelAPromocoes || !itemPedido.DescontosDePromocao.Any())
                {
                    yield return (ObterItemParaProcessarPoliticasNoModelo(itemPedido), itemPedido);
                }

                indice++;
            }
        }
        
        /// <summary>
        /// Builds the pass's result. Each item gets this pass's applied rules appended to its
        /// current policy discounts, and this pass's suggestions appended to its current
        /// suggestions. Client, payment condition and items come from the order passed in; the
        /// other fields come from this instance.
        /// </summary>
        private ModeloPedido AplicarDescontoDePoliticasESugestoes(ModeloPedido pedido, Dictionary<ModeloItemPedido, List<Desconto>> descontosDosItens, Dictionary<int, List<Desconto>> regrasSugeriveis)
        {
            // Discounts are applied per item instance, so two items sharing an id each keep their own.
            var itensPedido = pedido._itens.Select(item =>
            {
                if (descontosDosItens.TryGetValue(item, out var descontosAplicados))
                {
                    var descontos = item._descontosDePolitica.Concat(descontosAplicados).ToArray();
                    item = item.AlterarDescontosDePolitica(descontos);
                }

                // The lookup uses the item id, so it still matches after the item was replaced
                // just above.
                if (regrasSugeriveis.TryGetValue(item.Id, out var regrasSugeridas))
                {
                    var sugestoesDeDescontos = item._sugestaoDeDescontos.Concat(regrasSugeridas).ToArray();
                    item = item.AlterarSugestaoDeDescontos(sugestoesDeDescontos);
                }

                return item;
            });

            // ToArray runs the lazy Select here, and the constructor then spreads the freight over
            // the rewritten items.
            var pedidoModificado = new ModeloPedido(Id, pedido.Cliente, itensPedido.ToArray(), 
                _politicas, pedido.CondicaoPagamentoId, CriadorId, Representada, EmpresaId, ValorFrete, IdsDasTags, 
                _temAcessoAoBetaDeCasasDecimais, _status, EnderecoEntrega, TransportadoraId, ConfiguracaoRentabilidade);
            
            return pedidoModificado;
        }

        /// <summary>
        /// Builds the order view for the filters. Client data and payment condition come from the
        /// order given; creator, tags and freight come from this instance. The tags are copied into
        /// a new list.
        /// </summary>
        private ModeloPedidoPolitica ObterPedidoParaPolitica(ModeloItemPedido[] modeloItemPedidos, ModeloPedido modeloPedido)
        {
            var modeloPedidoParaPolitica = new ModeloPedidoPolitica
            {
                ClienteID = modeloPedido.Cliente.Id,
                ClienteEstado = modeloPedido.Cliente.Estado,
                ClienteTipoPessoa = modeloPedido.Cliente.Tipo,
                Cliente = new ClienteStruct()
                {
                    ID = modeloPedido.Cliente.Id,
                    Estado = modeloPedido.Cliente.Estado,
                    Tipo = modeloPedido.Cliente.Tipo,
                    SegmentoId = modeloPedido.Cliente.Segmento
                },
                CondicaoPagamentoID = modeloPedido.CondicaoPagamentoId,
                CriadorID = CriadorId,
                IdsDasTags = IdsDasTags.ToList(),
                ValorFrete = ValorFrete
            };
            
            List<IItemPedido> itens = new();

            foreach (var modeloItemPedido in modeloItemPedidos)
            {
                var itemPedido = ObterItemParaProcessarPoliticasNoModelo(modeloItemPedido);
                // Each item's Pedido is set to a boxed copy of the struct made at this point,
                // before Itens is assigned.
                itemPedido.Pedido = modeloPedidoParaPolitica;
                itens.Add(itemPedido);
            }

            modeloPedidoParaPolitica.Itens = itens;

            return modeloPedidoParaPolitica;
        }

        /// <summary>
        /// Creates the adapter for one item. The product gets only the item's aggregator id,
        /// category, gross weight and grade version. The item-level values the filters read are set
        /// in the initializer.
        /// </summary>
        private ItemPedidoParaProcessarPoliticaNoModelo ObterItemParaProcessarPoliticasNoModelo(ModeloItemPedido itemPedido)
        {
            return new ItemPedidoParaProcessarPoliticaNoModelo(new ProdutoStruct(
                id: 0,
                produtoAgregadorId: itemPedido.Produto.ProdutoAgregadorId,
                codigo: string.Empty,
                nome: string.Empty,
                unidade: string.Empty,
                precoTabela: 0,
                moeda: string.Empty,
                multiplo: null,
                comissao: 0,
                representadaId: 0,
                ipi: null,
                categoriaId: itemPedido.CategoriaId,
                pesoBruto: itemPedido.ProdutoPesoBruto,
                altura: null,
                largura: null,
                comprimento: null,
                pesoDimensoesUnitario: null,
                versaoGrade: itemPedido.Produto.VersaoGrade) { Tipo = string.Empty })
            {
                // Quantity and final price take the calculated values, and Descontos takes the
                // seller's discounts and surcharges. RegrasDePolitica is a copy, so AlterarRegra
                // leaves the item untouched. ProdutoPesoBruto here takes the item's total gross
                // weight, while the product above gets the item's ProdutoPesoBruto.
                ID = itemPedido.Id,
                Quantidade = itemPedido.QuantidadeCalculada,
                GradeString = itemPedido.Quantidade.QuantidadeGradeString,
                Descontos = itemPedido.DescontosEAcrescimosDoVendedor.ToList(),
                RegrasDePolitica = itemPedido.DescontosDePolitica.ToList(),
                PrecoFinal = itemPedido.PrecoLiquidoCalculado,
                PrecoMinimo = itemPedido.PrecoMinimo,
                CotacaoMoeda = itemPedido.CotacaoMoeda,
                InformacoesAdicionais = itemPedido.InformacoesAdicionais,
                ProdutoCodigo = itemPedido.ProdutoCodigo,
                ProdutoNome = itemPedido.ProdutoNome,
                ProdutoPrecoTabela = itemPedido.ProdutoPrecoTabela,
                ProdutoIPI = itemPedido.Ipi,
                ProdutoTipoIPI = itemPedido.TipoIpi,
                ST = itemPedido.AliquotaST,
                ProdutoNcmId = itemPedido.ConfiguracaoIcmsSt?.NcmId,
                ProdutoMoeda = itemPedido.Moeda,
                QuantidadeGradeString = itemPedido.Quantidade.QuantidadeGradeString,
                PedidoID = itemPedido.PedidoId,
                ProdutoID = itemPedido.ProdutoId,
                ProdutoAgregadorId = itemPedido.Produto.ProdutoAgregadorId,
                TabelaPrecoID = itemPedido.TabelaPrecoId,
                CategoriaId = itemPedido.CategoriaId,
                ProdutoPesoBruto = itemPedido.PesoBrutoTotal,
                ProdutoMultiplo = itemPedido.ProdutoMultiplo,
                ProdutoPesoDimensoesUnitario = itemPedido.PesoDimensoesUnitario,
                ValorFreteUnitario = itemPedido.ValorFreteUnitario,
            };
        }
    }
}
