/*
 * Creates an ItemPedidoGatewaySQLite bound to the given account ID.
 */
namespace Core.Pedidos
{
    public static class ItemPedidoGatewaySQLiteFactory
    {
        public static ItemPedidoGatewaySQLite Make(int contaID)
        {
            return new ItemPedidoGatewaySQLite(contaID);
        }
    }
}
