/*
 * Maps an order to a stage number. An order with items gets 3 while DataEmissao holds its default
 * value, and 4 once it is set. An order without items gets 5 when Status is "2", otherwise 2.
 */
namespace Core.Pedidos
{
    public class IdentificarEtapaDoPedidoUsecase
    {
        public int Executar(IPedido pedido)
        {
            if (pedido.Itens.Count > 0)
            {
                if (pedido.DataEmissao == default)
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }
            else
            {
                if (pedido.Status != "2")
                {
                    return 2;
                }
                else
                {
                    return 5;
                }
            }
        }
    }
}
