/*
 * Returns a fresh CampoCustomPedidoGateway on every call.
 */
namespace Core.Pedidos.CamposCustom
{
    public static class CampoCustomPedidoGatewayFactory
    {
        public static CampoCustomPedidoGateway Make()
        {
            return new CampoCustomPedidoGateway();
        }
    }
}
