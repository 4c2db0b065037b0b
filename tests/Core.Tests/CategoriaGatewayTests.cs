/*
 * Tests the category gateway against the SQLite database shared by the "Banco" collection. That
 * database is kept between tests, so each test inserts its own rows with distinct IDs and its own
 * representada (10, 20 or 30). This keeps rows left by the other tests out of its results. Inserir
 * writes categories straight to the table, and Nomes reduces any gateway result to its names for
 * comparison.
 */
using Core.Categorias;
using Core.Infraestrutura.Database;
using Core.Pedidos;
using Core.Produtos;
using Xunit;

namespace Core.Tests
{
    [Collection("Banco")]
    public class CategoriaGatewayTests
    {
        /// <summary>
        /// Conta is the company that BancoDeTestes logs into, and OutraConta's rows exist only to
        /// show that the gateway filters them out.
        /// </summary>
        const int Conta = BancoDeTestes.EmpresaId, OutraConta = 2;

        /// <summary>
        /// Defaults to a live top-level category of the logged company; callers override only the
        /// column a case needs.
        /// </summary>
        static Categoria Inserir(int id, string nome, int representada, int conta = Conta, bool excluido = false, int? pai = null)
        {
            var categoria = new Categoria { ID = id, Nome = nome, RepresentadaID = representada, EmpresaID = conta, Excluido = excluido, CategoriaPaiID = pai };
            MobileBD.bd.database.Insert(categoria);
            return categoria;
        }

        static IEnumerable<string> Nomes(IEnumerable<ICategoria> categorias) => categorias.Select(c => c.Nome);

        [Fact]
        public void Categorias_DaContaEDaRepresentada_SemExcluidas()
        {
            // Each of the other rows differs from a kept one in exactly one respect: deleted
            // (104), other account (105, 108) or other representada (106).
            const int representada = 10;
            Inserir(101, "Bebidas", representada);
            Inserir(102, "alimentos", representada);
            Inserir(103, "Sucos", representada, pai: 101);
            Inserir(104, "Refrigerantes", representada, pai: 101, excluido: true);
            Inserir(105, "Carnes", representada, conta: OutraConta);
            Inserir(106, "Doces", representada + 1);
            Inserir(107, "Chás", representada, pai: 102);
            Inserir(108, "Vinhos", representada, conta: OutraConta, pai: 101);
            var gateway = CategoriaGatewaySQLiteFactory.Make(Conta);

            // Sorted by name without regard to case.
            Assert.Equal(new[] { "alimentos", "Bebidas", "Chás", "Sucos" }, Nomes(gateway.ObterTodasAsCategorias(representada)));
            // Only 103 is a live child of 101 in this account and representada, since 104 is
            // deleted and 108 belongs to OutraConta.
            Assert.Equal(new[] { "Sucos" }, Nomes(gateway.ObterSubcategoriasPorListaDeCategoriasIds(representada, new List<int> { 101 })));
            // Of the five ids, 104 is deleted, 105 is in the other account and 106 in the other
            // representada, leaving 101 and 103. The OrderBy keeps the result order out of the
            // assertion.
            Assert.Equal(new[] { "Bebidas", "Sucos" },
                Nomes(gateway.BuscarCategoriasPorListaDeIds(representada, new[] { 101, 103, 104, 105, 106 })).OrderBy(n => n));
        }

        [Fact]
        public void CategoriasDoPedido_UmaVezCadaDosItensNaoExcluidos()
        {
            const int representada = 20, pedido = 500;
            Inserir(201, "Ferramentas", representada);
            Inserir(202, "Parafusos", representada);
            Inserir(203, "Tintas", representada);
            var bd = MobileBD.bd.database;
            bd.Insert(new Produto { ID = 301, Nome = "Martelo", CategoriaID = 201, RepresentadaID = representada, EmpresaID = Conta });
            bd.Insert(new Produto { ID = 302, Nome = "Serrote", CategoriaID = 201, RepresentadaID = representada, EmpresaID = Conta });
            bd.Insert(new Produto { ID = 303, Nome = "Parafuso", CategoriaID = 202, RepresentadaID = representada, EmpresaID = Conta });
            bd.Insert(new Produto { ID = 304, Nome = "Tinta", CategoriaID = 203, RepresentadaID = representada, EmpresaID = Conta });
            bd.Insert(new ItemPedido { ID = 401, PedidoID = pedido, ProdutoID = 301, EmpresaID = Conta });
            bd.Insert(new ItemPedido { ID = 402, PedidoID = pedido, ProdutoID = 302, EmpresaID = Conta });
            // The deleted item 403 keeps Parafusos out, and 404 on the next order keeps Tintas
            // out.
            bd.Insert(new ItemPedido { ID = 403, PedidoID = pedido, ProdutoID = 303, EmpresaID = Conta, Excluido = true });
            bd.Insert(new ItemPedido { ID = 404, PedidoID = pedido + 1, ProdutoID = 304, EmpresaID = Conta });

            var categorias = CategoriaGatewaySQLiteFactory.Make(Conta).ObterTodasAsCategoriasVinculadasAoPedido(pedido);

            // Martelo and Serrote both point at category 201, yet Ferramentas is expected only
            // once.
            Assert.Equal(new[] { "Ferramentas" }, Nomes(categorias));
            // The same order read through the other account's gateway finds nothing, because the
            // products and items belong to Conta.
            Assert.Empty(CategoriaGatewaySQLiteFactory.Make(OutraConta).ObterTodasAsCategoriasVinculadasAoPedido(pedido));
        }

        // The catalogue's category list when a parent category was deleted and its child was not: the child is listed,
        // without its parent.
        [Fact]
        public void ListaDeCategorias_ComPaiExcluido_ListaAFilha()
        {
            const int representada = 30;
            Inserir(601, "Frios", representada, excluido: true);
            Inserir(602, "Queijos", representada, pai: 601);
            Inserir(603, "Massas", representada);
            var gateway = CategoriaGatewaySQLiteFactory.Make(Conta);

            // The real use case chain is built over the same gateway, with null as the access use
            // case's second argument.
            var categorias = new ListarCategoriasUsecase(new ObterCategoriasQueOClientePossuiAcessoUsecase(gateway, null), gateway)
                .Executar("O", 0, representada);

            // Frios is dropped as deleted while its child Queijos still appears, and the names
            // come out alphabetically.
            Assert.Equal(new[] { "Massas", "Queijos" }, Nomes(categorias));
        }
    }
}
