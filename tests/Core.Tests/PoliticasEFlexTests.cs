/*
 * Tests how an order item model becomes a stored item, focusing on its flex balance. A second test
 * covers how stored commercial policies and their rules are loaded for an order. Item builds one
 * fixed model: product 200 at 18.90, quantity 10 and exchange rate 1. Only the flex feature and
 * the seller's discount vary, and tests adjust the rest with `with`. The policy test writes its
 * rows into the shared "Banco" database under IDs of its own (9080 to 9082).
 */
using Core.Infraestrutura.Database;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.PoliticasComerciais;
using Core.Produtos.Imagens;
using Xunit;

namespace Core.Tests
{
    /// <summary>Flex balance of an order item kept when Android saves the order from its model.</summary>
    [Collection("Banco")]
    public class PoliticasEFlexTests
    {
        sealed class SemImagem : IObterUrlDaImagemDoProduto
        {
            public Task<string> ExecutarAsync(int empresaId, int produtoId) => Task.FromResult<string>(null);
            public string Executar(int empresaId, int produtoId) => null;
        }

        /// <summary>
        /// The seller's discount is the only entry in descontosEAcrescimosDoVendedor, and promotion
        /// and policy discounts are empty, so the flex balance comes from that discount alone.
        /// </summary>
        static ModeloItemPedido Item(bool temSaldoFlex, decimal descontoDoVendedor) => new(
            id: 1, pedidoId: 1,
            produto: new ModeloProduto(200, "CAF-500", "Café torrado 500 g", "PCT", 1, true, 0.5m, 0, "P", 0, null, null, null,
                18.90m, 120, "S", null, false, ""),
            tabelaPreco: new ModeloTabelaPreco(40, "P", null, null, 18.90m, "Tabela Sul 2026"),
            cotacaoMoeda: 1, quantidade: new Quantidade(10),
            descontosEAcrescimosDoVendedor: new[] { descontoDoVendedor },
            descontosDePromocao: Array.Empty<Desconto>(), descontosDePolitica: Array.Empty<Desconto>(), grupoGradeIds: Array.Empty<Desconto>(),
            moeda: "0", precoLiquidoCalculado: null, ipi: 0, tipoIpi: "P", valorFreteUnitario: 0,
            temAcessoAoRecursoDeSaldoFlex: temSaldoFlex, informacoesAdicionais: "", ordem: 1, precoMinimo: null,
            temAcessoAoBetaDeCasasDecimais: false, temAcessoAoRecursoDeConfiguracaoST: false, aliquotaST: 0,
            produtoGradeSnapshotId: null, grupoGrade: null, configuracaoRentabilidade: null,
            codigoDoProdutoAgregador: "CAF-500", nomeDoProdutoAgregador: null);

        [Fact]
        public void ItemConvertidoDoModelo_GuardaOSaldoFlexDoDescontoDoVendedor()
        {
            // 10% of 18.90 on 10 units: 18.90 of the seller's balance.
            Assert.Equal(-18.90m, Item(true, 10).ConverterDoModeloParaItemPedido(BancoDeTestes.EmpresaId, new SemImagem()).TotalSaldoFlex);
            // Without the flex feature nothing is set, as AtribuirValorSaldoFlexNosItemsEPedidoUseCase does.
            Assert.Null(Item(false, 10).ConverterDoModeloParaItemPedido(BancoDeTestes.EmpresaId, new SemImagem()).TotalSaldoFlex);
        }

        [Fact]
        public void PrecoManualEmMoedaEstrangeira_ConverteOSaldoFlexUmaVezPelaCotacao()
        {
            // 18.90 typed down to 15.90 on 10 units at a rate of 5: 30.00 in the currency, 150.00 in reais.
            var item = Item(true, 10) with { _descontosVendedor = Array.Empty<decimal>(), _precoFinal = 15.90m, Moeda = "1", _cotacaoMoeda = 5 };
            // The balance is negative because the price went below the table price, and the rate
            // of 5 is applied once: 3.00 × 10 × 5.
            Assert.Equal(-150.00m, item.SaldoFlex);
        }

        [Fact]
        public void PoliticasDoPedido_UmaPoliticaAindaSemRegras_CarregaAsDuas()
        {
            var bd = MobileBD.bd.database;
            // Both policies are active, with a validity window running from yesterday to 30 days
            // ahead, so today falls inside it.
            Politica Politica(int id) => new() { ID = id, Nome = "Política " + id, EmpresaID = BancoDeTestes.EmpresaId, RepresentadaID = 10,
                Ativo = true, DataInicial = DateTime.Today.AddDays(-1), DataFinal = DateTime.Today.AddDays(30) };
            bd.Insert(Politica(9080));
            bd.Insert(Politica(9081));
            bd.Insert(new Regra { ID = 9082, PoliticaID = 9081, EmpresaID = BancoDeTestes.EmpresaId, Editavel = true,
                FiltroJson = "{\"tipo\":\"Produto\",\"parametros\":{\"ids\":[200,201]}}",
                EscalonamentoJson = "{\"desconto_maximo\":10.0,\"desconto_sugerido\":5.0}" });

            // 9080 has no rule rows, while 9081 has the one inserted above.
            var politicas = new PoliticaDeDescontosGatewaySQLite().ObterPoliticasAssociadasAoPedido(new Pedido { PoliticaPedido = new List<int> { 9080, 9081 } });

            // The policy without rules is still returned, in the order of the ids on the order.
            Assert.Equal(new[] { 9080, 9081 }, politicas.Select(p => p.PoliticaId));
            Assert.Empty(politicas[0].Regras);
            Assert.Equal(10.0m, Assert.Single(politicas[1].Regras).DescontoMaximo);
        }
    }
}
