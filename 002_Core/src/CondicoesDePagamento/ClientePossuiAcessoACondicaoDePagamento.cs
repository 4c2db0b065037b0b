/*
 * Decides whether a client may keep a given payment condition on an order for a supplier. Executar
 * treats ID 0 as no condition and allows it. Otherwise the condition is loaded through the
 * gateway, and a deleted one is allowed. Any other condition must appear among those that
 * ObterCondicoesPagamentoAcessiveisAoClienteUsecase returns for that supplier and client. The
 * factory wires both collaborators to gateways for the same account.
 */
using System.Linq;

namespace Core.CondicoesDePagamento
{
    public class ClientePossuiAcessoACondicaoDePagamento
    {
        private readonly ICondicaoPagamentoGateway condicaoPagamentoGateway;
        private readonly ObterCondicoesPagamentoAcessiveisAoClienteUsecase obterCondicoesPagamentoAcessiveisAoClienteUsecase;

        public ClientePossuiAcessoACondicaoDePagamento(ICondicaoPagamentoGateway condicaoPagamentoGateway, ObterCondicoesPagamentoAcessiveisAoClienteUsecase obterCondicoesPagamentoAcessiveisAoClienteUsecase)
        {
            this.obterCondicoesPagamentoAcessiveisAoClienteUsecase = obterCondicoesPagamentoAcessiveisAoClienteUsecase;
            this.condicaoPagamentoGateway = condicaoPagamentoGateway;
        }

        /// <summary>
        /// Returns early on 0, so no database lookup happens when the order has no condition. A
        /// nonzero ID that the gateway cannot find throws CondicaoPagamentoInexistenteException out
        /// of this call.
        /// </summary>
        public virtual bool Executar(int condicaoPagamentoID, int representadaID, int clienteID)
        {
            return condicaoPagamentoID == 0 || TemAcessoAcessoACondicaoDePagamento(representadaID, condicaoPagamentoID, clienteID);
        }

        private bool TemAcessoAcessoACondicaoDePagamento(int representadaID, int condicaoPagamentoID, int clienteID)
        {
            var condicaoPagamento = condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(condicaoPagamentoID);
            if (condicaoPagamento.Excluido)
            {
                // Se o pedido está com a condição de pagamento excluída, permite editar e marcar outra condição
                return true;
            }

            var condicoesAcessiveisAoCliente = obterCondicoesPagamentoAcessiveisAoClienteUsecase.Executar(representadaID, clienteID);
            // Only IDs are compared. For example, condition 5 is accessible when the returned list
            // holds an item with ID 5, whatever its other fields hold.
            var condicoesAcessiveisAoClienteIDs = condicoesAcessiveisAoCliente.Select(condicao => condicao.ID);
            return condicoesAcessiveisAoClienteIDs.Contains(condicaoPagamentoID);
        }
    }

    public class ClientePossuiAcessoACondicaoDePagamentoFactory
    {
        public static ClientePossuiAcessoACondicaoDePagamento Make(int contaID, string plano)
        {
            var condicaoPagamentoGateway = CondicaoPagamentoSQLiteGatewayFactory.Make(contaID);
            return new ClientePossuiAcessoACondicaoDePagamento(condicaoPagamentoGateway, ObterCondicoesPagamentoAcessiveisAoClienteUsecaseFactory.Make(contaID, plano));
        }
    }
}
