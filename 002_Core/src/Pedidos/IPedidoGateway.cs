/*
 * Declares order lookups by id, by customer and by free-text search, with separate offline and
 * online search paths. It also declares queries for flex balance, profitability configuration, the
 * customer's last payment condition, counts and sync state.
 */
using Core.CondicoesDePagamento;
using System;
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IPedidoGateway
    {
        IPedido ObterPorId(int pedidoID);
        IPedido ObterPorIdOuExcecao(int pedidoID);
        decimal ObterSaldoFlexDosPedidosNaoSincronizados(int colaboradorID);
        int ObterConfiguracaoDeRentabilidadeID(int pedidoID);
        CondicaoPagamentoPedidoModel ObterUltimaCondicaoPagamentoDoCliente(int clienteId, int representadaId);
        IEnumerable<IPedido> BuscarPedidosOffline(string pesquisa);
        IEnumerable<IPedido> BuscarPedidosOnline(string pesquisa, int limite);

        /// <summary>
        /// Settable cap for offline searches; BuscarPedidosOffline itself takes no limit argument,
        /// unlike BuscarPedidosOnline.
        /// </summary>
        int LimiteDeConsultaParaPedidosOffline { get; set; }

        /// <summary>
        /// Paging takes the last date plus the last offline id and the last online id already
        /// returned: one cursor for each source.
        /// </summary>
        IEnumerable<IPedido> BuscarPedidosDoCliente(
            int clienteDoPedido,int limiteDeRegistros, DateTime ultimaDataParaPaginacao, 
            int ultimoIdOfflineParaPaginacao,int ultimoIdOnlineParaPaginacao);

        IEnumerable<IPedido> BuscarPedidos(string pesquisa, 
            int limite, 
            FiltroPedidos filtroPedidos, 
            DateTime ultimaData, 
            int ultimoIdOffline, 
            int ultimoIdOnline, 
            int? clienteDoPedido = null);

        /// <summary>
        /// The status filter is nullable, so it can be left unset.
        /// </summary>
        int BuscarQuantidade(string pesquisa, StatusDoPedido? status);
        bool VerificarSeOPedidoEstaSincronizado(int pedidoId);
    }
}
