/*
 * Order status codes as strings, matching StatusDoPedido's numbers 0, 1 and 2.
 */
namespace Core.Pedidos
{
    public static class PedidoStatus
    {
        public const string Cancelado = "0";
        public const string Orcamento = "1";
        public const string Concluido = "2";
    }
}
