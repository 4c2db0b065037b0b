/*
 * Exposes order creation, duplication and lookup as static shortcuts over use cases and the SQLite
 * gateway. It also offers one instance check that warns the user about items with zero quantity.
 * The lookups build a gateway for Sessao.sessao.EmpresaLogada, so a logged-in company must exist
 * before they are called. The instance method is the only member that uses the injected alert
 * view.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Criacao;
using Core.Infraestrutura.UI;
using System.Collections.Generic;

namespace Core.Pedidos
{

    public class PedidoService : IPedidoService
    {
        private readonly IAlertView _alertView;

        public PedidoService(IAlertView alertView) 
        {
            _alertView = alertView;
        }

        /// <summary>
        /// With the default clienteId of 0, the value 0 is passed unchanged to CriarPedidoUsecase.
        /// </summary>
        public static Pedido CriarPedido(int clienteId = 0)
        {
            return CriarPedidoUsecase.Executar(clienteId);
        }

        public static Pedido CriarPedidoSemSalvar()
        {
            return CriarPedidoSemSalvarUsecase.Executar();
        }

        public static Pedido DuplicarPedido(int pedidoId)
        {
            return DuplicarPedidoUsecase.Executar(pedidoId);
        }

        /// <summary>
        /// Loads the whole order through ObterPedido just to read Gerado, so it inherits that
        /// lookup's behaviour for a missing id.
        /// </summary>
        public static bool EhPedidoGerado(int pedidoId)
        {
            return ObterPedido(pedidoId).Gerado;
        }

        /// <summary>
        /// Uses ObterPorIdOuExcecao, while ObterPedidoOuNulo below uses ObterPorId. That gateway
        /// choice is the only difference between the two lookups. Both cast the IPedido result to
        /// Pedido.
        /// </summary>
        public static Pedido ObterPedido(int pedidoId)
        {
            return (Pedido)PedidoGatewaySQLiteFactory
                    .Make(Sessao.sessao.EmpresaLogada.ID)
                    .ObterPorIdOuExcecao(pedidoId);
        }

        public static Pedido ObterPedidoOuNulo(int pedidoId)
        {
            return (Pedido)PedidoGatewaySQLiteFactory
                    .Make(Sessao.sessao.EmpresaLogada.ID)
                    .ObterPorId(pedidoId);
        }

        /// <summary>
        /// Returns true after showing the alert and logging, so callers can stop the action they
        /// were about to run. The mensagem argument completes the sentence "Realize o ajuste para
        /// ...". Only the first offending item is reported even if several exist.
        /// </summary>
        public async Task<bool> ExibirMensagemSePedidoPossuirItemComQuantidadeZeradaAsync(Pedido pedido, string mensagem)
        {
            ItemPedido itemComQuantidadeZerada = RetornarItemPedidoComQuantidadeZerada(pedido.Itens);

            if (itemComQuantidadeZerada != null)
            {
                await _alertView.ExibirMensagem("Visualizar PDF", $"O item '{itemComQuantidadeZerada.ProdutoNome}' possui quantidade zerada. " +
                                                                $"Realize o ajuste para {mensagem}.", "OK");
                // Logs the order's local and online identifiers together with the item and product
                // ids, so the case can be traced without the user's device.
                DevLogGateway.LogarErro(new Exception("Pedido possui item com quantidade zerada - PedidoService"), new Dictionary<string, string>
                {
                    { "ID Pedido", pedido.ID.ToString() },
                    { "Número Pedido", pedido.Numero.ToString() },
                    { "ID Online Pedido", pedido.OnlineID.ToString() },
                    { "Número Online Pedido", pedido.OnlineNumero.ToString() },
                    { "ID Item", itemComQuantidadeZerada.ID.ToString() },
                    { "ID Produto", itemComQuantidadeZerada.ProdutoID.ToString() },
                    { "Nome Produto", itemComQuantidadeZerada.ProdutoNome }
                });
                return true;
            }

            return false;
        }

        public static ItemPedido RetornarItemPedidoComQuantidadeZerada(List<ItemPedido> itensDoPedido)
        {
            // List.Find returns the first item whose Quantidade is zero or negative, or null when
            // every item has a positive quantity. A null list throws.
            return itensDoPedido.Find(i => i.Quantidade <= 0);
        }
    }
}
