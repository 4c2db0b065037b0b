/*
 * Builds a SelecionarClienteUsecase wired to SQLite gateways for one account, passing plano and
 * colaboradorId into the factories that need them.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos;
using Core.Representadas;
using Core.TabelasDePreco;

namespace Core.Clientes
{
    using Categorias;

    public static class SelecionarClienteUsecaseFactory
    {
        public static SelecionarClienteUsecase Make(int contaId, int colaboradorId, string plano, ISelecionarClientePresenter presenter)
        {
            // This single gateway instance is shared by the category filter and the use case, so
            // both read categories through the same object.
            var categoriaGateway = new CategoriaGatewaySQLite(contaId);
            return new SelecionarClienteUsecase(
                PedidoGatewaySQLiteFactory.Make(contaId),
                new RepresentadaClienteGatewaySQLite(contaId),
                ListarTabelaDePrecoParaEditarItemPedidoUsecaseFactory.Make(contaId, colaboradorId),
                ClientePossuiAcessoACondicaoDePagamentoFactory.Make(contaId, plano),
                presenter,
                new ObterFiltroDeCategoriasParaProdutos(categoriaGateway, new CategoriaClienteGatewaySQLite(contaId)),
                categoriaGateway
            );
        }

    }
}
