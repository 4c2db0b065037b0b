/*
 * When another customer is picked for an existing order, checks whether that customer may still
 * use the order's Representada, price tables, payment condition and item categories. Executar
 * loads the order, then runs four independent checks in a fixed sequence, and each failing check
 * calls its own presenter method. Several presenter methods can therefore fire in one call, and
 * none fires when the order does not exist. The plano string is turned into a PermissaoEntity to
 * decide whether the Representada check applies, and is passed on to the category filter.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Administrativo;
using Core.CondicoesDePagamento;
using Core.Pedidos;
using Core.Representadas;
using Core.TabelasDePreco;
using Xamarin.Essentials;

namespace Core.Clientes
{
    using Categorias;

    public class SelecionarClienteUsecase
    {
        private readonly IPedidoGateway _pedidoGateway;
        private readonly IRepresentadaClienteGateway _representadaClienteGateway;
        private readonly IListarTabelaDePrecoParaEditarItemPedidoUsecase _listarTabelasDePrecoUsecase;
        private readonly ISelecionarClientePresenter _presenter;
        private readonly ClientePossuiAcessoACondicaoDePagamento _clientePossuiAcessoACondicaoDePagamento;
        private readonly ObterFiltroDeCategoriasParaProdutos _obterFiltroDeCategoriasParaProdutos;
        private readonly ICategoriaGateway _categoriaGateway;

        public SelecionarClienteUsecase(
            IPedidoGateway pedidoGateway,
            IRepresentadaClienteGateway representadaClienteGateway,
            IListarTabelaDePrecoParaEditarItemPedidoUsecase listarTabelaDePrecoParaEditarItemPedidoUsecase,
            ClientePossuiAcessoACondicaoDePagamento clientePossuiAcessoACondicaoDePagamento,
            ISelecionarClientePresenter presenter,
            ObterFiltroDeCategoriasParaProdutos obterFiltroDeCategoriasParaProdutos,
            ICategoriaGateway categoriaGateway
        )
        {
            _clientePossuiAcessoACondicaoDePagamento = clientePossuiAcessoACondicaoDePagamento;
            _pedidoGateway = pedidoGateway;
            _representadaClienteGateway = representadaClienteGateway;
            _listarTabelasDePrecoUsecase = listarTabelaDePrecoParaEditarItemPedidoUsecase;
            _presenter = presenter;
            _obterFiltroDeCategoriasParaProdutos = obterFiltroDeCategoriasParaProdutos;
            _categoriaGateway = categoriaGateway;
        }

        /// <summary>
        /// Nothing is returned; results reach the caller only through the presenter. No check stops
        /// the others, so a customer failing both the price table and payment checks triggers both
        /// notifications.
        /// </summary>
        public void Executar(int pedidoId, int clienteId, string plano)
        {
            var permissaoEntity = new PermissaoEntity(plano);
            var pedido = _pedidoGateway.ObterPorId(pedidoId);

            if (pedido == null) return;

            // The Representada check is skipped when the order has no Representada (ID 0) or the
            // plan does not enable RepresentadaPorCliente; only then is the gateway queried.
            if (pedido.RepresentadaID != 0
                && permissaoEntity.RepresentadaPorCliente
                && !_representadaClienteGateway.TemAcesso(clienteId, pedido.RepresentadaID))
            {
                _presenter.SemAcessoARepresentadaDoPedido();
            }

            if (!TemAcessoATabelasDePrecoDoPedido(pedido, clienteId))
            {
                _presenter.SemAcessoATabelasDePrecosDoPedido();
            }

            if (!_clientePossuiAcessoACondicaoDePagamento.Executar(pedido.CondicaoPagamentoID, pedido.RepresentadaID, clienteId))
            {
                _presenter.SemAcessoACondicaoDePagamento();
            }

            // The helper returns false when a disallowed category is present, so this branch runs
            // exactly in that case.
            if (!PossuiCategoriasNaoPermitidasParaOClienteSelecionado(pedido, clienteId, pedido.RepresentadaID, plano))
            {
                _presenter.SemAcessoCategoriaVendidaPedido();
            }
        }

        /// <summary>
        /// An order with no items always passes. Otherwise it passes when at least one table used
        /// by the items appears among the tables listed for this customer and Representada; not
        /// every table has to match. Example: items on tables 3 and 7, customer allowed 7 only,
        /// gives true; an empty allowed list gives false.
        /// </summary>
        private bool TemAcessoATabelasDePrecoDoPedido(IPedido pedido, int clienteId)
        {
            if (pedido.Itens.Any())
            {
                var idsTabelaDePreco = pedido.Itens.Select(item => item.TabelaPrecoID).Distinct();
                var tabelasDisponiveis = _listarTabelasDePrecoUsecase.Executar(clienteId, pedido.RepresentadaID)
                    .Select(tabela => tabela.ID)
                    .Distinct();
                // Materializes the projected IDs once so the Any and the repeated Contains below
                // do not re-enumerate the query.
                var tabelasDisponiveisParaOCliente = tabelasDisponiveis as IList<int> ?? tabelasDisponiveis.ToList();

                var correspondenciaDeIds = tabelasDisponiveisParaOCliente.Any()
                && idsTabelaDePreco.Any(tabelasDisponiveisParaOCliente.Contains);

                return correspondenciaDeIds;
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the order has items, the customer's filter is not Todas, its
        /// Categorias list is non-null, and some category linked to the order is missing from that
        /// list. Example: allowed {1,2}, order linked to {2,5}, gives false because 5 is missing.
        /// </summary>
        private bool PossuiCategoriasNaoPermitidasParaOClienteSelecionado(IPedido pedido, int clienteId, int representadaId, string plano)
        {
            if (pedido.Itens.Any())
            {
                var listaCategoriasPermitidasParaOCliente = _obterFiltroDeCategoriasParaProdutos
                    .Executar(plano, clienteId, representadaId);

                // A null Categorias list is treated like an inactive filter, so the order passes.
                var filtroEhAtiva =
                    !listaCategoriasPermitidasParaOCliente.Filtro.Equals(FiltroCategoria.Todas)
                    && listaCategoriasPermitidasParaOCliente.Categorias != null;

                var pedidoPossuiCategoriaNaoPermitida = filtroEhAtiva && _categoriaGateway
                    .ObterTodasAsCategoriasVinculadasAoPedido(pedido.ID)
                    .Where(categoriapedido => !listaCategoriasPermitidasParaOCliente.Categorias.Select(categoriapermitida => categoriapermitida).Contains(categoriapedido.ID))
                    .Any();

                if (filtroEhAtiva && pedidoPossuiCategoriaNaoPermitida)
                    return false;
            }

            return true;
        }
    }
}
