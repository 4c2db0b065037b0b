/*
 * Carries the duplicated order's ID, fixed at construction, plus flags for products and client
 * left out of the copy.
 */
namespace Core.Pedidos
{
    public class NavegarParaEdicaoDePedidoDuplicadoEventArgs
    {
        public NavegarParaEdicaoDePedidoDuplicadoEventArgs(int pedidoId)
        {
            PedidoId = pedidoId;
        }

        public int PedidoId { get; }
        public bool ExisteProdutosExcluidosNaoCopiados { get; set; }
        public bool ExisteClienteExcluidoNaoCopiado { get; set; }
    }
}
