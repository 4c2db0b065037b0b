/*
 * Resolves an order's type, falling back to a built-in "Venda" type with ID 0 when none is set.
 */
namespace Core.Pedidos.TiposDePedido
{
    public class ObterTipoPedidoUseCase
    {
        private readonly ITipoPedidoGateway _gateway;

        public ObterTipoPedidoUseCase(ITipoPedidoGateway gateway)
        {
            _gateway = gateway;
        }

        public ITipoPedido Executar(IPedido pedido)
        {
            // Null and 0 both mean no type; any other ID is fetched from the gateway.
            if (pedido.TipoPedidoId != null && pedido.TipoPedidoId != 0)
            {
                return _gateway.Obter(pedido.TipoPedidoId.Value);
            }

            return new TipoPedidoStruct(0, "Venda");
        }
    }

    public static class ObterTipoPedidoUsecaseFactory
    {
        public static ObterTipoPedidoUseCase Make()
        {
            return new ObterTipoPedidoUseCase(new TipoPedidoGatewaySQLite());
        }
    }
}
