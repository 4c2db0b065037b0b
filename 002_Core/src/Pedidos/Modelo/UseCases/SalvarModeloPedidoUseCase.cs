/*
 * Empty placeholder class for saving an order model, with no members.
 */
namespace Core.Pedidos.Modelo.UseCases
{
    public class SalvarModeloPedidoUseCase
    {
    }
}
