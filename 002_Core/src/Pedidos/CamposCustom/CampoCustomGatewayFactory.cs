/*
 * Returns a new CampoCustomGateway on each call.
 */
namespace Core.Pedidos.CamposCustom
{
    public static class CampoCustomGatewayFactory 
    {
        public static CampoCustomGateway Make()
        {
            return new CampoCustomGateway();
        }
    }
}
