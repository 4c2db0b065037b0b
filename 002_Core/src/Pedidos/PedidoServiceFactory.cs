/*
 * Builds a PedidoService wired to the alert view supplied by AlertViewFactory.
 */
using Core.Infraestrutura.UI;

namespace Core.Pedidos
{
    public static class PedidoServiceFactory
    {
        public static IPedidoService Make()
        {
            return new PedidoService(AlertViewFactory.Make());
        }
    }
}
