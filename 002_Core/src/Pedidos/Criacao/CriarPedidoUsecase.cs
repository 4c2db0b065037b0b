/*
 * Creates and saves an order. It takes the unsaved defaults from CriarPedidoSemSalvarUsecase,
 * calls IniciarPedido, optionally attaches a client and only then calls Salvar. A missing or
 * deleted client therefore throws before anything is saved.
 */
using Core.Clientes;

namespace Core.Pedidos.Criacao
{
    public static class CriarPedidoUsecase
    {
        private const int ClienteVazio = 0;

        public static Pedido Executar(int clienteId = ClienteVazio)
        {
            var pedido = CriarPedido()
                .ComCliente(clienteId);
            
            pedido.Salvar();

            return pedido;
        }

        private static Pedido CriarPedido()
        {
            var pedido = CriarPedidoSemSalvarUsecase.Executar();
            
            pedido.IniciarPedido();

            return pedido;
        }
        
        private static Pedido ComCliente(this Pedido @this, int clienteId = ClienteVazio)
        {
            // A client ID of 0, the default, means no client, and the order is saved without one.
            if (clienteId == ClienteVazio)
            {
                return @this;
            }

            var cliente = ClienteGatewaySQLiteFactory.Make()
                .ObterPorID(clienteId);

            // Missing and deleted clients throw distinct exceptions that carry the requested ID;
            // AlterarCliente runs only for an existing, non-deleted client.
            if (cliente == null)
                throw new ClienteInexistenteException(clienteId);

            if (cliente.Excluido)
                throw new ClienteExcluidoException(clienteId);

            @this.AlterarCliente(cliente);
            
            return @this;
        }
        
    }
}
