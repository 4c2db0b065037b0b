/*
 * Unit tests of the order calculations: totals with IPI, ST, freight and currency quote, discount
 * percentages, net price, unit freight, unit IPI, and the order model ModeloPedido, where every
 * change returns a new order. The class is in the "Banco" collection, so it runs on the SQLite
 * data folder that BancoDeTestes opens with company 1 logged in. Some tests add rows to that
 * database (beta access, a policy with its rules, a client tag) before they call the code under
 * test. Orders are built with Pedido for the struct model and with ItemDoModelo and PedidoDoModelo
 * for ModeloPedido.
 */
using Core.Administrativo.RecursosBeta;
using Core.Clientes.TagDeClientes;
using Core.Impostos;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.Pedidos.Calculos.Descontos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Impostos.Calculos;
using Core.PoliticasComerciais;
using Core.Produtos;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The collection gives every test the one BancoDeTestes instance, and the assembly turns off
    /// parallel runs, so rows one test adds can be seen by the tests after it.
    /// </summary>
    [Collection("Banco")]
    public class CalculosDoPedidoTests
    {
        static PedidoStruct Pedido(decimal? frete, params ItemPedidoStruct[] itens)
        {
            // The order needs the list of items first, so each item gets its order only after the
            // order is built. The freight spread in
            // FreteUnitario_RateiaOFretePelaParticipacaoDoItem reads the order from the items.
            var pedido = new PedidoStruct(itens: itens.Cast<IItemPedido>().ToList(), valorFrete: frete, empresaId: BancoDeTestes.EmpresaId);
            foreach (var item in itens)
                item.Pedido = pedido;
            return pedido;
        }

        [Fact]
        public void TotalDoPedido_SomaItensComIpiESt_MaisOFrete()
        {
            // 100 + 10% IPI + 5% ST on 110 = 115.50, × 2 = 231.00
            var emReais = new ItemPedidoStruct(quantidade: 2, precoFinal: 100, produtoIPI: 10, produtoTipoIPI: TipoIPI.Porcentagem, st: 5);
            // 10 at 5.2 = 52; IPI 1.50 per unit; ST 10% on 52 + 1.50 + freight 2 = 5.55; (52 + 1.50 + 5.55) × 3 = 177.15
            var emDolar = new ItemPedidoStruct(quantidade: 3, precoFinal: 10, cotacaoMoeda: 5.2m, produtoMoeda: "1",
                produtoIPI: 1.5m, produtoTipoIPI: TipoIPI.Valor, st: 10, valorFreteUnitario: 2);
            // An order freight of 50 is added once to the order total, not through the items.
            var pedido = Pedido(50, emReais, emDolar);

            // DosItens on emReais alone gives 231.00. DoPedido adds 231.00, 177.15 and the freight
            // of 50 to reach 458.15.
            Assert.Equal(231.00m, ObterTotal.DosItens(new[] { emReais }));
            Assert.Equal(458.15m, ObterTotal.DoPedido(pedido));
            // The products total has no taxes and no freight: 2 × 100 + 3 × (10 × 5.2) = 200 + 156
            // = 356.
            Assert.Equal(356m, ObterTotalEmProdutos.DoPedido(pedido));
        }

        [Theory]
        [InlineData("1", 5.2, 52)]   // price × quote
        [InlineData("0", 5.2, 10)]   // the real is never converted
        [InlineData("1", 0, 10)]     // no quote
        [InlineData("1", -1, 10)]
        public void PrecoEmReal_MultiplicaPelaCotacaoSalvoRealOuCotacaoNaoPositiva(string moeda, decimal cotacao, decimal esperado)
        {
            var item = new ItemPedidoStruct(quantidade: 1, precoFinal: 10, cotacaoMoeda: cotacao, produtoMoeda: moeda);

            // With quantity 1, the products total is the unit price in reais, so the case with
            // moeda "1" gives 10 × 5.2 = 52.
            Assert.Equal(esperado, ObterTotalEmProdutos.DosItens(new[] { item }));
        }

        [Theory]
        [InlineData(85, 100, 15)]
        [InlineData(110, 100, -10)]
        [InlineData(5, 0, 0)]
        public void PercentualDeDesconto_ComparaPrecoFinalComBase(decimal final, decimal @base, decimal esperado)
        {
            // 85 against 100 gives 15. A price above the base gives a negative value (110 gives
            // -10), and a base of 0 gives 0.
            Assert.Equal(esperado, ObterPercentualDeDesconto.Executar(final, @base));
        }

        [Theory]
        [InlineData(new[] { 10.0 }, new[] { 5.0 }, new double[0], 85.50)]   // 100 × 0.9 × 0.95
        [InlineData(new[] { 10.0 }, new double[0], new[] { -10.0 }, 99)]     // surcharge: 100 × 0.9 × 1.1
        [InlineData(new[] { 66.667 }, new double[0], new double[0], 33.33)]  // rounded to 2 places
        [InlineData(new[] { 60.0 }, new double[0], new[] { 150.0 }, 0)]      // below zero -> 0
        public void PrecoLiquido_CompoeOsPercentuais(double[] vendedor, double[] promocoes, double[] politicas, decimal esperado)
        {
            // Attribute arguments cannot be decimal constants, so the cases are given as double[]
            // and converted here.
            static IEnumerable<decimal> D(double[] v) => v.Select(x => (decimal)x);

            // The base price is 100. Each list of percentages is applied one after another, and a
            // negative percentage acts as a surcharge.
            Assert.Equal(esperado, ObterPrecoLiquidoDoItem.Executar(100, D(vendedor), D(promocoes), D(politicas)));
        }

        [Fact]
        public void PrecoLiquido_ComBetaDeCasasDecimais_ArredondaEmDezCasas()
        {
            // The access is dated today, which is enough to enable the beta.
            var acesso = new AcessoRecursoBeta { EmpresaID = BancoDeTestes.EmpresaId, Recurso = RecursosBeta.CasasDecimais, DataLiberacao = DateTime.Today };
            MobileBD.bd.SaveItem(acesso);
            // The cache is cleared so the calculation reads the beta access that was just saved,
            // not a cached value from earlier tests.
            Cached.Clear();
            try
            {
                // With the beta, 100 × (1 - 0.66667) is kept as 33.333 rather than rounded to
                // 33.33.
                Assert.Equal(33.333m, ObterPrecoLiquidoDoItem.Executar(100, new[] { 66.667m }, [], []));
            }
            finally
            {
                // The row is removed and the cache cleared again so later tests in the collection
                // run without the beta.
                MobileBD.bd.DeleteItem<AcessoRecursoBeta>(acesso.ID);
                Cached.Clear();
            }
        }

        [Fact]
        public void FreteUnitario_RateiaOFretePelaParticipacaoDoItem()
        {
            // 30 of 90 and 60 of 90 in products; freight 10 spread per unit, rounded to 10 places.
            var a = new ItemPedidoStruct(quantidade: 3, precoFinal: 10);
            var b = new ItemPedidoStruct(quantidade: 1, precoFinal: 60);
            var semQuantidade = new ItemPedidoStruct(quantidade: 0, precoFinal: 5);
            // The products total is 3 × 10 + 60 + 0 × 5 = 90, and the order freight is 10.
            var pedido = Pedido(10, a, b, semQuantidade);
            var salvos = new List<IItemPedido>();

            // Joined as RecalcularAliquotaDosItensDoPedidoUsecaseFactory does.
            new RecalcularAliquotaDosItensDoPedidoUsecase(
                id => pedido,
                ObterValorFreteUnitarioDosItens.Make().Executar,
                CalcularAliquotaDeSTUsecaseFactory.Make(BancoDeTestes.EmpresaId).Executar,
                salvos.Add).Executar(0, 0);

            // The save callback receives every item, in the order's item order, including the item
            // with quantity 0.
            Assert.Equal(new IItemPedido[] { a, b, semQuantidade }, salvos);
            // a's share is 30 / 90 × 10 = 3.333…, which is 1.1111111111 for each of its 3 units.
            Assert.Equal(1.1111111111m, a.ValorFreteUnitario);
            // b's share is 60 / 90 × 10 = 6.6666666667 for its single unit.
            Assert.Equal(6.6666666667m, b.ValorFreteUnitario);
            Assert.Equal(0m, semQuantidade.ValorFreteUnitario);

            // With no order freight, an item of the order gets 0, while an item outside the order
            // gets null from the lookup.
            pedido.ValorFrete = null;
            var semFrete = ObterValorFreteUnitarioDosItens.Make().Executar(pedido);
            Assert.Equal(0m, FreteUnitarioDoItem.ObterValor(semFrete, b));
            Assert.Null(FreteUnitarioDoItem.ObterValor(semFrete, new ItemPedidoStruct(quantidade: 3, precoFinal: 10)));
        }

        [Theory]
        [InlineData(200, 10, TipoIPI.Porcentagem, 20)]
        [InlineData(200, 10, null, 20)]
        [InlineData(200, 7.5, TipoIPI.Valor, 7.5)]
        [InlineData(200, 0, TipoIPI.Valor, 0)]
        public void IpiUnitario_PercentualOuValor(decimal precoLiquido, decimal ipi, string tipo, decimal esperado)
        {
            // 10% of 200 is 20, and a null type is also read as a percentage. With TipoIPI.Valor
            // the IPI figure is already the unit amount.
            Assert.Equal(esperado, ValorUnitarioDeIpi.Executar(precoLiquido, ipi, tipo));
        }

        // The order model (ModeloPedido): every change returns a new order and leaves the one it came from as it was.
        [Fact]
        public void ModeloNovoFrete_DeixaOFreteDosItensDoPedidoAnterior()
        {
            // 30 and 10 in products, freight 10: 2.50 a unit on each; freight 20 gives 5.00, on the new order only.
            var pedido = PedidoDoModelo(10, DoCliente, ItemDoModelo(1, 3), ItemDoModelo(2, 1));
            // Both orders are checked: the old one keeps its items' 2.50 and the new one gets
            // 5.00.
            var comNovoFrete = pedido.AlterarValorDoFrete(20);

            Assert.Equal(new[] { 2.5m, 2.5m }, pedido.Itens.Select(i => i.ValorFreteUnitario));
            Assert.Equal(new[] { 5m, 5m }, comNovoFrete.Itens.Select(i => i.ValorFreteUnitario));
        }

        [Fact]
        public void ModeloItemAtualizado_DeixaOItemDoPedidoAnterior()
        {
            var pedido = PedidoDoModelo(null, DoCliente, ItemDoModelo(1, 3));
            var item = pedido.Itens[0];
            // This updates item 1 to a quantity of 5 and keeps its product and price table. The
            // second element of the returned tuple is not checked.
            var (atualizado, _) = pedido.AdicionarOuAtualizarItem(1, item.Produto, item.ProdutoId, item.TabelaPreco, 1, new Quantidade(5), [], [], [],
                "0", null, 0, "P", false, "", 1, null, false, 0, null, null, "P1", null);

            // The first order still shows 3 while the returned one shows 5.
            Assert.Equal((3m, 5m), (pedido.Itens[0].QuantidadeCalculada, atualizado.Itens[0].QuantidadeCalculada));
        }

        [Fact]
        public void ModeloNovoClienteComSuframa_TiraOIpiSoDoPedidoNovo()
        {
            var pedido = PedidoDoModelo(null, DoCliente, ItemDoModelo(1, 3, ipi: 5));
            // The record copy changes only the id and the Suframa field of client 100.
            var comSuframa = pedido.AlterarCliente(pedido.Cliente with { Id = 101, Suframa = "200400401" });

            Assert.Equal((5m, 0m), (pedido.Itens[0].Ipi, comSuframa.Itens[0].Ipi));
        }

        [Fact]
        public void ModeloNovoClienteOuVendedor_RefazAsPoliticasComAsTagsDoClienteEOVendedorNovos()
        {
            // Policy 9070: 5% on products 200/201, 4% more for clients tagged 470, 7% more on orders of seller 2.
            var bd = MobileBD.bd.database;
            // The dates put today inside the policy's range, and the represented company 10
            // matches the order's.
            bd.Insert(new Politica { ID = 9070, Nome = "Política 9070", EmpresaID = BancoDeTestes.EmpresaId, RepresentadaID = 10,
                Ativo = true, DataInicial = DateTime.Today.AddDays(-1), DataFinal = DateTime.Today.AddDays(30) });
            const string produtos = """{"tipo":"Produto","parametros":{"ids":[200,201]}}""";
            // ComProdutos joins the product filter with another filter through an EFiltro, so
            // rules 9073 and 9074 also need products 200/201.
            static string ComProdutos(string direita) => """{"tipo":"EFiltro","parametros":{"esquerda":""" + produtos + ""","direita":""" + direita + "}}";
            // Each rule's maximum and suggested discount are both set to the given figure.
            void InserirRegra(int id, int desconto, string filtro) => bd.Insert(new Regra { ID = id, PoliticaID = 9070, EmpresaID = BancoDeTestes.EmpresaId,
                Editavel = true, FiltroJson = filtro, EscalonamentoJson = $"{{\"desconto_maximo\":{desconto},\"desconto_sugerido\":{desconto}}}" });
            InserirRegra(9071, 5, produtos);
            InserirRegra(9073, 4, ComProdutos("""{"tipo":"TagDeCliente","parametros":{"ids":[470]}}"""));
            InserirRegra(9074, 7, ComProdutos("""{"tipo":"Usuario","parametros":{"ids":[2]}}"""));
            // Only client 100 is linked to tag 470.
            bd.Insert(new VinculoDeTagDeClientes { ClienteId = 100, EmpresaId = BancoDeTestes.EmpresaId, TagId = 470 });

            // Loaded and converted as IniciarModeloPedidoUseCase does; the order of client 100 made by seller 1.
            var politicas = Helper.ConverterPoliticaParaModelo(new PoliticaDeDescontosGatewaySQLite()
                .ObterPoliticasAssociadasAoPedido(new Pedido { PoliticaPedido = new List<int> { 9070 } }));
            var tags = VinculoDeTagDeClientesGatewaySQLiteFactory.Make().ObterTagsDoCliente(100).Select(v => v.TagId).ToArray();
            // Changing the quantity to 5 is what makes the order apply the policy rules to item 1.
            // The rules are checked on the order this call returns.
            var (pedido, _) = new ModeloPedido(1, new ModeloCliente(100, "Mercado Central Ltda", "Mercado Central", "PR", "J", null, null, DoCliente),
                [ItemDoModelo(1, 1)], politicas, 50, 1, new ModeloRepresentada(10, "Fábrica Modelo", "Fábrica Modelo"), BancoDeTestes.EmpresaId,
                null, tags, false, "0", DoCliente, 0).AlterarQuantidadeDoItem(1, new Quantidade(5));
            // Regras lists, in order, the ids of the rules applied to item 1 (product 201).
            static int[] Regras(ModeloPedido p) => p.Itens[0].DescontosDePolitica.Select(d => d.RegraId).ToArray();

            Assert.Equal(new[] { 9071, 9073 }, Regras(pedido));
            // Client 101 has no tag 470, so 9073 goes; seller 2 gets 9074.
            Assert.Equal(new[] { 9071 }, Regras(pedido.AlterarCliente(pedido.Cliente with { Id = 101 })));
            // Client 100 keeps its tag, so 9073 stays, and seller 2 matches the user filter of
            // 9074.
            Assert.Equal(new[] { 9071, 9073, 9074 }, Regras(pedido.AlterarVendedor(2)));
        }

        [Fact]
        public void ModeloItemDeGradeEDescontosEmLote_MantemOEnderecoDeEntregaEscolhido()
        {
            // The chosen delivery address has id 110, while the client's own address DoCliente has
            // a null id.
            var deposito = new ModeloEndereco(110, "500", "Rua Marechal Deodoro", "Depósito", "PR", "80010-010", "Curitiba", "Centro");
            // Both items share the grid group "AVE-01", so some changes to one item also reach the
            // other.
            var pedido = PedidoDoModelo(null, deposito, ItemDoModelo(1, 2, grupoGrade: "AVE-01"), ItemDoModelo(2, 1, grupoGrade: "AVE-01"));
            var item = pedido.Itens[0];

            // Text added to one item is copied to the other item of the same grid group.
            var (comInformacoes, _) = pedido.AlterarInformacoesAdicionaisDoItem(item, "Bordado");
            Assert.Equal(new[] { "Bordado", "Bordado" }, comInformacoes.Itens.Select(i => i.InformacoesAdicionais));
            // Each change, whether to one item or to all items in bulk, must return an order that
            // still delivers to address 110. The item changes return a tuple, which is why Item1
            // is taken from them.
            Assert.All(new[] { comInformacoes, pedido.AlterarPrecoTabelaDoItem(item, item.TabelaPreco).Item1,
                pedido.AlterarDescontosDoVendedorDoItem(item, [5m]).Item1, pedido.AlterarAliquotaSTDoItem(item, 1).Item1,
                pedido.AlterarDescontosDePoliticaDoItem(item, []).Item1, pedido.AlterarDescontosDePromocaoDoItem(item, []).Item1,
                pedido.AlterarPrecoFinalDoItem(item, 9).Item1, pedido.AlterarCotacaoDoItem(item, 1).Item1,
                pedido.AdicionarAcrescimosOuDescontosDoVendedorEmLote([5m]), pedido.SubstituirAcrescimosDoVendedorEmLote([-5m]),
                pedido.SubstituirDescontosDoVendedorEmLote([5m]) }, p => Assert.Equal(110, p.EnderecoEntrega.Id));
        }

        static readonly ModeloEndereco DoCliente = new(null, "1000", "Rua XV de Novembro", null, "PR", "80020-310", "Curitiba", "Centro");

        /// <summary>
        /// The product id is 200 + id and its code is "P" + id. The grid version is GradeV3 only
        /// when a grid group is given, and the price table is 40.
        /// </summary>
        static ModeloItemPedido ItemDoModelo(int id, decimal quantidade, decimal ipi = 0, string grupoGrade = null) => new(
            id: id, pedidoId: 1,
            produto: new ModeloProduto(200 + id, "P" + id, "Produto " + id, "UN", 1, true, null, ipi, "P", 0, null, null, null, 10, 100, "S", null, false, "",
                grupoGrade == null ? VersaoGrade.Nenhuma : VersaoGrade.GradeV3),
            tabelaPreco: new ModeloTabelaPreco(40, "P", null, null, 10, "Tabela Sul 2026"), cotacaoMoeda: 1, quantidade: new Quantidade(quantidade),
            descontosEAcrescimosDoVendedor: [], descontosDePromocao: [], descontosDePolitica: [], grupoGradeIds: [],
            moeda: "0", precoLiquidoCalculado: null, ipi: ipi, tipoIpi: "P", valorFreteUnitario: 0,
            temAcessoAoRecursoDeSaldoFlex: false, informacoesAdicionais: "", ordem: id, precoMinimo: null,
            temAcessoAoBetaDeCasasDecimais: false, temAcessoAoRecursoDeConfiguracaoST: false, aliquotaST: 0,
            produtoGradeSnapshotId: null, grupoGrade: grupoGrade, configuracaoRentabilidade: null,
            codigoDoProdutoAgregador: "P" + id, nomeDoProdutoAgregador: null);

        /// <summary>
        /// Order 1 of client 100 in company 1, with no policies and no client tags, and with the
        /// given freight and delivery address.
        /// </summary>
        static ModeloPedido PedidoDoModelo(decimal? frete, ModeloEndereco entrega, params ModeloItemPedido[] itens) => new(1,
            new ModeloCliente(100, "Mercado Central Ltda", "Mercado Central", "PR", "J", null, null, DoCliente), itens, null, 50, 7,
            new ModeloRepresentada(10, "Fábrica Modelo", "Fábrica Modelo"), BancoDeTestes.EmpresaId, frete, null, false, "0", entrega, 0);
    }
}
